/*
 * Holds the register addresses for the accelerometer/gyroscope part and the magnetometer part of
 * the sensor, plus the identity values each part reports. Settings9D formats these addresses as
 * two hex digits in its serial write commands and in the keys it searches for in the ucf file, so
 * changing a value here changes both the bytes sent and the lines matched.
 */
namespace _9D
{
    /// <summary>
    /// The fields are static but neither const nor readonly, so an assignment anywhere changes the
    /// address that every later command uses.
    /// </summary>
    public static class Registers
    {
        /// <summary>
        /// The accelerometer and gyroscope share this one address space; for example, CTRL_REG6_XL
        /// = 0x20 becomes the text "20" after "*w" in a command.
        /// </summary>
        public static byte // Act
            ACT_THS = 0x04,
            ACT_DUR = 0x05,
            INT_GEN_CFG_XL = 0x06,
            INT_GEN_THS_X_XL = 0x07,
            INT_GEN_THS_Y_XL = 0x08,
            INT_GEN_THS_Z_XL = 0x09,
            INT_GEN_DUR_XL = 0x0A,
            REFERENCE_G = 0x0B,
            INT1_CTRL = 0x0C,
            INT2_CTRL = 0x0D,
            WHO_AM_I_XG = 0x0F,
            CTRL_REG1_G = 0x10,
            CTRL_REG2_G = 0x11,
            CTRL_REG3_G = 0x12,
            ORIENT_CFG_G = 0x13,
            INT_GEN_SRC_G = 0x14,
            OUT_TEMP_L = 0x15,
            OUT_TEMP_H = 0x16,
            STATUS_REG_0 = 0x17,
            OUT_X_L_G = 0x18,
            OUT_X_H_G = 0x19,
            OUT_Y_L_G = 0x1A,
            OUT_Y_H_G = 0x1B,
            OUT_Z_L_G = 0x1C,
            OUT_Z_H_G = 0x1D,
            CTRL_REG4 = 0x1E,
            CTRL_REG5_XL = 0x1F,
            CTRL_REG6_XL = 0x20,
            CTRL_REG7_XL = 0x21,
            CTRL_REG8 = 0x22,
            CTRL_REG9 = 0x23,
            CTRL_REG10 = 0x24,
            INT_GEN_SRC_XL = 0x26,
            STATUS_REG_1 = 0x27,
            OUT_X_L_XL = 0x28,
            OUT_X_H_XL = 0x29,
            OUT_Y_L_XL = 0x2A,
            OUT_Y_H_XL = 0x2B,
            OUT_Z_L_XL = 0x2C,
            OUT_Z_H_XL = 0x2D,
            FIFO_CTRL = 0x2E,
            FIFO_SRC = 0x2F,
            INT_GEN_CFG_G = 0x30,
            INT_GEN_THS_XH_G = 0x31,
            INT_GEN_THS_XL_G = 0x32,
            INT_GEN_THS_YH_G = 0x33,
            INT_GEN_THS_YL_G = 0x34,
            INT_GEN_THS_ZH_G = 0x35,
            INT_GEN_THS_ZL_G = 0x36,
            INT_GEN_DUR_G = 0x37;

        /// <summary>
        /// These addresses overlap the accel/gyro ones (CTRL_REG1_M and CTRL_REG6_XL are both
        /// 0x20), so the "*mw" prefix or the "Ma" ucf key picks the device, not the number.
        /// </summary>
        public static byte
            OFFSET_X_REG_L_M = 0x05,       // Mag Offset
            OFFSET_X_REG_H_M = 0x06,
            OFFSET_Y_REG_L_M = 0x07,
            OFFSET_Y_REG_H_M = 0x08,
            OFFSET_Z_REG_L_M = 0x09,
            OFFSET_Z_REG_H_M = 0x0A,
            WHO_AM_I_M = 0x0F,
            CTRL_REG1_M = 0x20,
            CTRL_REG2_M = 0x21,
            CTRL_REG3_M = 0x22,
            CTRL_REG4_M = 0x23,
            CTRL_REG5_M = 0x24,
            STATUS_REG_M = 0x27,
            OUT_X_L_M = 0x28,
            OUT_X_H_M = 0x29,
            OUT_Y_L_M = 0x2A,
            OUT_Y_H_M = 0x2B,
            OUT_Z_L_M = 0x2C,
            OUT_Z_H_M = 0x2D,
            INT_CFG_M = 0x30,
            INT_SRC_M = 0x31,
            INT_THS_L_M = 0x32,
            INT_THS_H_M = 0x33;

        /// <summary>
        /// Unlike the two groups above, these are expected register contents, not addresses.
        /// </summary>
        public static byte
            // Global identifiers.
            WHO_AM_I_AG_RSP = 0x68,     // accel/gyro (XG) should respond with 0x68
            WHO_AM_I_M_RSP = 0x3D;      // mag (M) should respond with 0x3D
    }
}
