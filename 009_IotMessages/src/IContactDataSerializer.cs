/*
 * Declares reading, writing and checking existence of stored opt-in contact data.
 */
namespace IotMessages
{
    public interface IContactDataSerializer
    {

        OptInMessage Read();
        bool Write(OptInMessage info);
        bool Exists { get; }
    }
}
