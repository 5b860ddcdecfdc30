using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using NormeZo.DataContract;

namespace NormeZo
{
    /// <summary>
    /// The broker's frame: a 4-byte length (BitConverter order) followed by that many bytes of
    /// UTF-8 JSON.
    /// </summary>
    internal static class BrokerConnection
    {
        internal const int ConnectTimeout = 5000;

        internal static TcpClient Connect(IPAddress address, int port, IPortResolver portResolver)
        {
            // The port is resolved anew on each connect, including every reconnect.
            if (port == 0)
                port = (portResolver ?? new DefaultPortResolver()).Port;

            var client = new TcpClient(address.AddressFamily);
            try
            {
                // A refused connect surfaces from Wait as an AggregateException. The callers catch
                // every exception.
                if (!client.ConnectAsync(address, port).Wait(ConnectTimeout))
                    throw new TimeoutException($"No broker at {address}:{port}");
                // Small frames such as heartbeats are sent at once rather than held back for
                // coalescing.
                client.NoDelay = true;
                return client;
            }
            catch
            {
                client.Dispose();
                throw;
            }
        }

        internal static void Write(NetworkStream stream, IRequest request)
        {
            var payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request, Formatting.None));
            var frame = new byte[payload.Length + 4];
            // Machine byte order: on little-endian hardware, a 300-byte payload gets the header 2C
            // 01 00 00.
            Buffer.BlockCopy(BitConverter.GetBytes(payload.Length), 0, frame, 0, 4);
            Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
            // Header and payload go out in one Write, but concurrent writers still need the
            // caller's lock.
            stream.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Returns null when the broker closed the connection.
        /// </summary>
        internal static string Read(NetworkStream stream)
        {
            var header = new byte[4];
            if (!ReadExactly(stream, header))
                return null;
            int length = BitConverter.ToInt32(header, 0);
            // A length of zero, or of 5,000,000 and above, is taken as a broken stream and throws.
            // A close, by contrast, gives null.
            if (length <= 0 || length >= 5000000)
                throw new InvalidOperationException($"Payload Size out of range: {length}");
            var payload = new byte[length];
            // A close in mid-frame also gives null, the same as a clean close.
            if (!ReadExactly(stream, payload))
                return null;
            return Encoding.UTF8.GetString(payload);
        }

        private static bool ReadExactly(NetworkStream stream, byte[] buffer)
        {
            int total = 0;
            while (total < buffer.Length)
            {
                // Read may return fewer bytes than asked for; 0 means the peer closed.
                int read = stream.Read(buffer, total, buffer.Length - total);
                if (read == 0)
                    return false;
                total += read;
            }
            return true;
        }
    }
}
