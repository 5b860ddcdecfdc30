using System;
using System.Net.Security;
using System.Net.Sockets;

namespace SymeNex
{
    /// <summary>
    /// One broker connection: reads and writes go through the SSL stream when one is set, else
    /// through the plain network stream. Equality is the instance identity (GetHashCode is the
    /// subscriber key).
    /// </summary>
    public class SslTcpClient : IDisposable
    {
        public SslTcpClient(TcpClient tcpClient)
        {
            TcpClient = tcpClient;
        }

        public TcpClient TcpClient { get; private set; }

        public SslStream SslStream { get; set; }

        public bool IsSSLEnabled
        {
            get { return SslStream != null; }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (IsSSLEnabled)
                return SslStream.Read(buffer, offset, count);
            return TcpClient.GetStream().Read(buffer, offset, count);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (IsSSLEnabled)
                SslStream.Write(buffer, offset, count);
            else
                TcpClient.GetStream().Write(buffer, offset, count);
        }

        public void Close()
        {
            SslStream?.Close();
            TcpClient?.Close();
        }

        public void Dispose()
        {
            SslStream?.Dispose();
            TcpClient?.Dispose();
        }
    }
}
