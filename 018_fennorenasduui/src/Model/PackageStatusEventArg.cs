using System;

namespace fennoren.asdu.ui.Model
{
    /// <summary>
    /// One status line of a package installation, shown on the package page.
    /// </summary>
    public class PackageStatusEventArg : EventArgs
    {
        public string Status { get; set; }
    }
}
