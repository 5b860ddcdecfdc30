using System;
using System.IO;
using _9D;

namespace SignalAcquisition
{
    /// <summary>
    /// All settings and the port live in static fields, so every instance and caller shares one
    /// set. init or the constructor must have supplied a port before any initX method runs, because
    /// those methods send through it.
    /// </summary>
    public class Settings9D
    {
        public static gyroSettings gyro = new gyroSettings();
        public static accelSettings accel = new accelSettings();
        public static magSettings mag = new magSettings();
        public static temperatureSettings temp = new temperatureSettings();

        public class accelSettings
        {
            public bool enabled;
            public byte scale;
            public byte sampleRate;
            public bool enableX;
            public bool enableY;
            public bool enableZ;
            public sbyte bandwidth;
            public bool highResEnable;
            public byte highResBandwidth;

        }

        public class gyroSettings
        {
            public bool enabled;
            public ushort scale;
            public byte sampleRate;
            public byte bandwidth;
            public bool lowPowerEnable;
            public bool HPFEnable;
            public byte HPFCutoff;
            public bool flipX;
            public bool flipY;
            public bool flipZ;
            public byte orientation;
            public bool enableX;
            public bool enableY;
            public bool enableZ;
            public bool latchInterrupt;

        }

        public class magSettings
        {
            public bool enabled;
            public byte scale;
            public byte sampleRate;
            public bool tempCompensationEnable;
            public byte XYPerformance;
            public byte ZPerformance;
            public bool lowPowerEnable;
            public byte operatingMode;

        }

        public class temperatureSettings
        {
            public bool enabled;

        }

        static SerialPortInterface _serialPort;

        /// <summary>
        /// This stores the port in the static field, so constructing a second instance redirects
        /// the sends of all earlier ones too.
        /// </summary>
        public Settings9D(SerialPortInterface serialPort)
        {
            _serialPort = serialPort;
        }

        /// <summary>
        /// This only fills in defaults. Nothing reaches the device until initAccel, initMag and
        /// initGyro are called.
        /// </summary>
        public static void init(SerialPortInterface serialPortInterface)
        {
            _serialPort = serialPortInterface;
            //Gyroscope settings
            gyro.enabled = true;
            gyro.enableX = true;
            gyro.enableY = true;
            gyro.enableZ = true;

            gyro.scale = 245;                   // Gyro range, // options are 245, 500, or 2000
            gyro.sampleRate = 6;                // Gyro sample rate setting
            gyro.bandwidth = 0;                 // Gyro HPF bandwidth. See record 5.3 for ranges
            gyro.lowPowerEnable = false;        // Enables low power mode when true
            gyro.HPFEnable = false;             // Enables HPF
            gyro.HPFCutoff = 0;                 // Cut-off frequency setting. See record 5.3 for available cut-off frequency options.
            gyro.flipX = false;                 // Flip measured value on the X axis
            gyro.flipY = false;                 // Flip measured value for the Y axis
            gyro.flipZ = false;                 // Flip measured value for the Z axis
            gyro.orientation = 0;               // configures the sign and orientation of the gyroscope. See record 3.13 for options 
            gyro.latchInterrupt = true;         // If true, interrupt cannot be reset until status register is read.

            //Accelerometer settings
            accel.enabled = true;
            accel.enableX = true;               // Enables X channel
            accel.enableY = true;               // Enables Y channel
            accel.enableZ = true;               // Enables Z channel
            accel.scale = 2;                    // Accelerometer range, // options are 2, 4, 8 and 16
            accel.sampleRate = 2;               // Low power mode, acc sample rate can only be 1-6 (10Hz, 50Hz, 119Hz, 238Hz, 476Hz, 952Hz)
            accel.bandwidth = -1;               // If 0-3, bandwidth is determined by sample rate (accScale = kHz), If -1, bandwidth is determined by sample rate also (acceScale = kHz), See record 6.6 for more info
            accel.highResEnable = true;         // true = high resolution mode enabled
            accel.highResBandwidth = 0;         // If high res mode enabled, 0-3 based on accel sample rate, Lower the accel sample rate, higher the number
                // See record 6.13 for ODR/4 to ODR/32 options. This setting will differ depending on the accel sample rate

            // True for Magnetometer enable
            mag.enabled = true;
            mag.scale = 4;                      // Mag range, //options: 4, 8, 12, 16
            mag.sampleRate = 7;                 // mag sample rate, //options 0.625, 1.25, 2.5, 5, 10, 20, 40, 80
            mag.tempCompensationEnable = false; // true = temp comp enabled    
            mag.XYPerformance = 3;              // Performance on x and y axis. Options are 0, 1, 2, 3
            mag.ZPerformance = 3;               // Z axis performance. Options are 0, 1, 2, 3
            mag.lowPowerEnable = false;         // Mag low power mode, true = low power mode
            mag.operatingMode = 0;              // Continuous-conversion = 0, Single-conversion = 1, Power-down mode = 1 or 3

            //Initializing core temperature sensor
            temp.enabled = true;                // Enables temp sensor. If false, you can't use the temp sensor for anything
            


        }

        /// <summary>
        /// This builds three accelerometer register bytes and sends each as "*w" plus register and
        /// value in two-digit hex. With the defaults, CTRL_REG5_XL gets 0x38 (sent as "*w1F38"),
        /// CTRL_REG6_XL gets 0x40 and CTRL_REG7_XL gets 0x80.
        /// </summary>
        public static void initAccel()
        {

            byte tempRegValue = 0;

            // Accel Set –> disable Axis –> set Z,/Y,X to 1 to enable axis, 0 to disable
            if (accel.enableZ) tempRegValue |= (1 << 5);
            if (accel.enableY) tempRegValue |= (1 << 4);
            if (accel.enableX) tempRegValue |= (1 << 3);
            _serialPort.Send("*w" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG5_XL, tempRegValue));

            // Accel Set –> Setting Accel Scale range –> accel sample rate, Set register 6 for beginning
            tempRegValue = 0;
            // Accel Set –> Setting Accel Scale range –> accel sample rate
            if (accel.enabled)
                tempRegValue |= (byte)((accel.sampleRate & 0x07) << 5);  // Set sample rate to accel.sampleRate
            // Scale is written to bits 4:3 even when accel.enabled is false; that flag only zeroes
            // the rate bits 7:5. The codes are 2→00, 4→10, 8→11 and 16→01, and any other value
            // leaves 00, the same as 2. AScaleSelect uses the same order.
            switch (accel.scale)
            {
                case 4:
                    tempRegValue |= (1 << 4);
                    break;
                case 8:
                    tempRegValue |= ((1 << 4) | (1 << 3));
                    break;
                case 16:
                    tempRegValue |= (1 << 3);
                    break;
            }
            // Accel Set –> Setting Accel Scale range –> bandwidth
            if (accel.bandwidth >= 0)
            {
                // A negative bandwidth skips this block and leaves bits 2:0 clear. Values above 3
                // are cut to their low two bits, so 5 gives 1.
                tempRegValue |= (1 << 2); // Set BW_SCAL_ODR
                tempRegValue |= (byte)(accel.bandwidth & 0x03);
            }
            _serialPort.Send("*w" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG6_XL, tempRegValue));

            // CTRL_REG7_XL (0x21) –> Accel high res Set
            tempRegValue = 0;
            // Accel Set –> Set high resolution with AODR/2 (config bits as "100")
            if (accel.highResEnable)
            {
                // The high-res bandwidth goes into bits 6:5 only together with the HR bit;
                // otherwise this register is sent as 0x00.
                tempRegValue |= (1 << 7); // Set HR bit in reg 7
                tempRegValue |= (byte)((accel.highResBandwidth & 0x03) << 5);
            }
            _serialPort.Send("*w" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG7_XL, tempRegValue));

        }

        /// <summary>
        /// This sends five magnetometer registers with "*mw". The defaults give CTRL_REG1_M 0x7C
        /// (XY performance 3 gives 0x60, rate 7 gives 0x1C), then 0x00, 0x00, 0x0C and 0x00.
        /// </summary>
        public static void initMag()
        {

            byte tempRegValue = 0;

            // Mag reg 1 declare
            if (mag.tempCompensationEnable) tempRegValue |= (1 << 7);
            tempRegValue |= (byte)((mag.XYPerformance & 0x03) << 5);
            tempRegValue |= (byte)((mag.sampleRate & 0x07) << 2);
            _serialPort.Send("*mw" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG1_M, tempRegValue));

            // Mag reg 2 declare
            tempRegValue = 0;
            // A scale of 4, or any value not listed, leaves bits 6:5 at 00. 8 gives 0x20, 12 gives
            // 0x40 and 16 gives 0x60, the same order MScaleSelect's index 0-3 follows.
            switch (mag.scale)
            {
                case 8:
                    tempRegValue |= (1 << 5);
                    break;
                case 12:
                    tempRegValue |= (1 << 6);
                    break;
                case 16:
                    tempRegValue |= (1 << 6) | (1 << 5);
                    break;
                    // we'll leave 4 as the default
            }
            _serialPort.Send("*mw" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG2_M, tempRegValue));

            // Mag reg 3 declare
            tempRegValue = 0;
            if (mag.lowPowerEnable) tempRegValue |= (1 << 5);
            // Only the low two bits of operatingMode are kept, so 4 acts as 0.
            tempRegValue |= (byte)(mag.operatingMode & 0x03);
            _serialPort.Send("*mw" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG3_M, tempRegValue));

            // Mag reg 4 declare
            tempRegValue = 0;
            // This is a plain assignment: register 4 carries only Z performance in bits 3:2, and
            // the default 3 gives 0x0C.
            tempRegValue = (byte)((mag.ZPerformance & 0x03) << 2);
            _serialPort.Send("*mw" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG4_M, tempRegValue));

            // Mag reg 5 declare
            tempRegValue = 0;
            // Register 5 is always written as zero; no setting feeds it.
            _serialPort.Send("*mw" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG5_M, tempRegValue));
        }

        /// <summary>
        /// This sends five gyro registers with "*gw". The defaults give CTRL_REG1_G 0xC0 (rate 6
        /// shifted left by 5), CTRL_REG2_G 0x00, CTRL_REG3_G 0x00, CTRL_REG4 0x3A and ORIENT_CFG_G
        /// 0x00.
        /// </summary>
        public static void initGyro()
        {

            byte tempRegValue = 0;

            // Gyro CTRL_REG1_G
            // sample rate section
            if (gyro.enabled) tempRegValue = (byte)((gyro.sampleRate & 0x07) << 5);

            // scale section - scale from 0-3
            switch (gyro.scale)
            {
                // A scale of 245, or any unlisted value, leaves bits 4:3 at 00. 500 gives 0x08 and
                // 2000 gives 0x18, the same codes GScaleSelect writes.
                case 500:
                    tempRegValue |= (0x1 << 3);
                    break;
                case 2000:
                    tempRegValue |= (0x3 << 3);
                    break;
                    // don't need to set an else because registers are set to zero initially
            }

            // bandwidth section
            tempRegValue |= (byte)(gyro.bandwidth & 0x03);
            _serialPort.Send("*gw" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG1_G, tempRegValue));

            // Gyro CTRL_REG2_G – declare nothing because everything is done above already
            _serialPort.Send("*gw" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG2_G, 0));

            // Gyro CTRL_REG3_G
            tempRegValue = (byte)(gyro.lowPowerEnable ? (1 << 7) : 0);
            // Bit 6 turns the filter on and the cutoff keeps four bits (0-15). With HPFEnable
            // false, the cutoff is not written at all.
            if (gyro.HPFEnable)
            {
                tempRegValue |= (byte)((1 << 6) |
                                (gyro.HPFCutoff & 0x0F));
            }
            _serialPort.Send("*gw" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG3_G, tempRegValue));

            // Gyro CTRL_REG4 declare -> the name CTRL_REG4 is the shroot for a bunch of register declares
            //  the whole first line essentially is one declare
            tempRegValue = 0;
            if (gyro.enableZ) tempRegValue |= (1 << 5);
            if (gyro.enableY) tempRegValue |= (1 << 4);
            if (gyro.enableX) tempRegValue |= (1 << 3);
            if (gyro.latchInterrupt) tempRegValue |= (1 << 1);
            // Axis enables sit in bits 5:3 and the latch in bit 1, so the defaults give 0x3A.
            _serialPort.Send("*gw" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.CTRL_REG4, tempRegValue));

            // Gyro orientation declare
            tempRegValue = 0;
            if (gyro.flipX) tempRegValue |= (1 << 5);
            if (gyro.flipY) tempRegValue |= (1 << 4);
            if (gyro.flipZ) tempRegValue |= (1 << 3);
            _serialPort.Send("*gw" + String.Format("{0, 2:X2}{1, 2:X2}", Registers.ORIENT_CFG_G, tempRegValue));

        }


        //SETTINGS MODIFICATION



        // Modifying ucf file to make changes in configuration. (Accel rate)
        public static void ARateSelect(byte index)
        {



            // This rewrites rate bits 7:5 of both the accelerometer CTRL_REG6_XL entry and the
            // gyro CTRL_REG1_G entry in 9D.ucf with the same index, which must be 0-7. Any failure
            // is only printed to the console, and the caller gets no result.
            try
            {

                // The relative path resolves against the current working directory. If the file is
                // absent, nothing changes and no error is raised.
                if (File.Exists("9D.ucf"))
                {


                    // "{0, 2:X}" pads with a space, not a zero, so the key is two hex digits only
                    // for registers 0x10 and above. The "Ac" or "Ma" prefix is what separates
                    // entries sharing an address, such as 0x20.
                    string registerKey = String.Format("{0, 2:X}", Registers.CTRL_REG6_XL);

                    string strUCF = File.ReadAllText("9D.ucf");
                    int startIndex = strUCF.IndexOf("Ac " + registerKey);
                    if (startIndex != -1) //if the string exists then continue
                    {
                        // An entry is assumed to look like "Ac 20 4F": eight characters, with the
                        // value at position 6. If fewer than eight characters follow the match,
                        // Substring throws and the catch absorbs it.
                        string sub_string = strUCF.Substring(startIndex, 8);

                        byte regValue = Convert.ToByte(sub_string.Substring(6, 2), 16);
                        // 0xFF - 0xE0 = 0x1F clears bits 7:5 before the index is added. For
                        // example, 0x40 with index 3 gives 0x60. An index above 7 prints three
                        // digits, so 8 gives "100".
                        string sub_rstring = "Ac " + registerKey + " " + String.Format("{0, 2:X2}", ((regValue & (0xFF - (0x07 << 5))) + (index << 5)));
                        // Replace rewrites every identical eight-character entry in the file, not
                        // only the one found.
                        string strUCFsub = strUCF.Replace(sub_string, sub_rstring);

                        File.WriteAllText("9D.ucf", strUCFsub);

                    }



                    registerKey = String.Format("{0, 2:X}", Registers.CTRL_REG1_G);

                    // The file is read again so this edit starts from the text that already holds
                    // the accelerometer change; reusing the first text would drop that change.
                    strUCF = File.ReadAllText("9D.ucf");
                    startIndex = strUCF.IndexOf("Ac " + registerKey);
                    if (startIndex != -1) //if the string exists then continue
                    {

                        string sub_string = strUCF.Substring(startIndex, 8);

                        byte regValue = Convert.ToByte(sub_string.Substring(6, 2), 16);
                        string sub_rstring = "Ac " + registerKey + " " + String.Format("{0, 2:X2}", ((regValue & (0xFF - (0x07 << 5))) + (index << 5)));
                        string strUCFsub = strUCF.Replace(sub_string, sub_rstring);

                        File.WriteAllText("9D.ucf", strUCFsub);



                    }

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        // Modifying ucf file to make changes in configuration. (Mag rate)
        public static void MRateSelect(byte index)
        {

            try
            {

                if (File.Exists("9D.ucf"))
                {


                    string registerKey = String.Format("{0, 2:X}", Registers.CTRL_REG1_M);

                    string strUCF = File.ReadAllText("9D.ucf");
                    int startIndex = strUCF.IndexOf("Ma " + registerKey);
                    if (startIndex != -1) //if the string exists then continue
                    {

                        string sub_string = strUCF.Substring(startIndex, 8);

                        byte regValue = Convert.ToByte(sub_string.Substring(6, 2), 16);
                        // The mask 0xE3 clears bits 4:2, and the index must be 0-7. For example,
                        // 0x7C with index 5 gives 0x60 + 0x14 = 0x74.
                        string sub_rstring = "Ma " + registerKey + " " + String.Format("{0, 2:X2}", ((regValue & (0xFF - (0x07 << 2))) + (index << 2)));
                        string strUCFsub = strUCF.Replace(sub_string, sub_rstring);
                        File.WriteAllText("9D.ucf", strUCFsub);



                    }

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        // Modifying ucf file to make changes in configuration. (Accel scale)
        public static void AScaleSelect(byte index)
        {
            // Index 0-3 selects 2, 4, 8 or 16 in the order initAccel uses, and is remapped below
            // to the field code.
            try
            {

                if (File.Exists("9D.ucf"))
                {

                    string registerKey = String.Format("{0, 2:X}", Registers.CTRL_REG6_XL);

                    string strUCF = File.ReadAllText("9D.ucf");
                    int startIndex = strUCF.IndexOf("Ac " + registerKey);
                    if (startIndex != -1) //if the string exists then continue
                    {
                        string sub_string = strUCF.Substring(startIndex, 8);

                        byte regValue = Convert.ToByte(sub_string.Substring(6, 2), 16);

                        // The remap is 0→00, 1→10, 2→11 and 3→01; any other index falls to 0, the
                        // same as index 0.
                        switch (index)
                        {
                            case 0:
                            default:
                                index = 0;
                                break;
                            case 1:
                                index = 2;
                                break;
                            case 2:
                                index = 3;
                                break;
                            case 3:
                                index = 1;
                                break;
                        }
                        // The mask 0xE7 clears bits 4:3 before the code shifted by 3 is added. For
                        // example, 0x40 with index 2 gives 0x58.
                        string sub_rstring = "Ac " + registerKey + " " + String.Format("{0, 2:X2}", ((regValue & (0xFF - (0x03 << 3))) + (index << 3)));
                        string strUCFsub = strUCF.Replace(sub_string, sub_rstring);

                        File.WriteAllText("9D.ucf", strUCFsub);


                    }

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        // Modifying ucf file to make changes in configuration. (Gyro scale)
        public static void GScaleSelect(byte index)
        {
            try
            {

                if (File.Exists("9D.ucf"))
                {

                    string registerKey = String.Format("{0, 2:X}", Registers.CTRL_REG1_G);

                    string strUCF = File.ReadAllText("9D.ucf");
                    int startIndex = strUCF.IndexOf("Ac " + registerKey);
                    if (startIndex != -1) //if the string exists then continue
                    {
                        string sub_string = strUCF.Substring(startIndex, 8);

                        byte regValue = Convert.ToByte(sub_string.Substring(6, 2), 16);

                        // Index 0-2 selects 245, 500 or 2000 as in initGyro, and any other index
                        // gives 245's code. The switch stores the field already shifted, so it is
                        // added below without another shift.
                        switch (index)
                        {
                            case 0:
                            default:
                                index = 0;
                                break;
                            case 1:
                                index = (0x1 << 3);
                                break;
                            case 2:
                                index = (0x3 << 3);
                                break;
                        }
                        // For example, 0xC0 with index 2 gives (0xC0 & 0xE7) + 0x18 = 0xD8.
                        string sub_rstring = "Ac " + registerKey + " " + String.Format("{0, 2:X2}", ((regValue & (0xFF - (0x03 << 3))) + index));
                        string strUCFsub = strUCF.Replace(sub_string, sub_rstring);

                        File.WriteAllText("9D.ucf", strUCFsub);

                    }

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        // Modifying ucf file to make changes in configuration. (Gyro Bandwidth)
        public static void GBandSelect(byte index)
        {
            try
            {

                if (File.Exists("9D.ucf"))
                {

                    string registerKey = String.Format("{0, 2:X}", Registers.CTRL_REG1_G);

                    string strUCF = File.ReadAllText("9D.ucf");
                    int startIndex = strUCF.IndexOf("Ac " + registerKey);
                    if (startIndex != -1) //if the string exists then continue
                    {

                        string sub_string = strUCF.Substring(startIndex, 8);

                        byte regValue = Convert.ToByte(sub_string.Substring(6, 2), 16);

                        // The index goes unshifted into bits 1:0 and must be 0-3, or it carries
                        // into the bits above. For example, 0xC0 with index 2 gives 0xC2.
                        string sub_rstring = "Ac " + registerKey + " " + String.Format("{0, 2:X2}", (regValue & (0xFF - (0x03))) + index);
                        string strUCFsub = strUCF.Replace(sub_string, sub_rstring);

                        File.WriteAllText("9D.ucf", strUCFsub);
                    }

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        // Modifying ucf file to make changes in configuration. (Mag scale)
        public static void MScaleSelect(byte index)
        {
            try
            {

                if (File.Exists("9D.ucf"))
                {

                    string registerKey = String.Format("{0, 2:X}", Registers.CTRL_REG2_M);

                    string strUCF = File.ReadAllText("9D.ucf");
                    int startIndex = strUCF.IndexOf("Ma " + registerKey);
                    if (startIndex != -1) //if the string exists then continue
                    {

                        string sub_string = strUCF.Substring(startIndex, 8);

                        byte regValue = Convert.ToByte(sub_string.Substring(6, 2), 16);

                        // Index 0-3 selects 4, 8, 12 or 16 as in initMag, placed in bits 6:5 with
                        // mask 0x9F. For example, 0x00 with index 3 gives 0x60, and a larger index
                        // carries into bit 7.
                        string sub_rstring = "Ma " + registerKey + " " + String.Format("{0, 2:X2}", ((regValue & (0xFF - (0x03 << 5))) + (index << 5)));
                        string strUCFsub = strUCF.Replace(sub_string, sub_rstring);

                        File.WriteAllText("9D.ucf", strUCFsub);



                    }

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
