/*
 * Defines fixed simulator identifier constants and a plain holder pairing an object, a flag and a
 * value.
 */
using System;

namespace CommonData
{
    public class Simulator
    {
        public const string SIM_SER_NUM   = "99999999";
        public const int    SIM_PROD_ID   = 24609;
    }


    public class Parameter
    {
        public Object Obj;
        public Boolean State;
        public int Value;
    }
}
