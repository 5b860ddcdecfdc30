/*
 * Carries one raw read: the buffer and how many of its leading bytes hold received data.
 */
namespace SignalAcquisition
{
    public class SerialPortEventArgs
    {
        public byte[] Buffer { get; private set; }
        public int BufferSize { get; private set; }

        public SerialPortEventArgs(byte[] buffer, int size)
        {
            Buffer = buffer;
            BufferSize = size;
        }
    }
}
