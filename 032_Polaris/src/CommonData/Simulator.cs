/*
 * Constants identifying a simulated device by serial number and product id.
 */
namespace CommonData
{
    public class Simulator
    {
        public const string SIM_SER_NUM = "99999999";
        public const int SIM_PROD_ID = 24609;  //=0x6021 
    }
}
