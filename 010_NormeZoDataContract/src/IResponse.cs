/*
 * Minimal reply shape: the command answered, its sender and an error flag.
 */
namespace NormeZo.DataContract
{
    public interface IResponse
    {
        string Command { get; set; }
        string Sender { get; set; }
        bool IsError { get; set; }
    }
}
