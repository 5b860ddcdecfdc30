/*
 * Declares the callback SerialPortInterface uses to pass on each received chunk.
 */
namespace SignalAcquisition
{  
    public delegate void DataReceived(object sender, SerialPortEventArgs arg);
}
