/*
 * Plain holder pairing an arbitrary object with a flag and an integer.
 */
using System;

namespace CommonData
{
    public class Parameter
    {
		#region Public Fields
		
		public Object Obj;
		public bool State;
		public int Value;
		#endregion
    }
}
