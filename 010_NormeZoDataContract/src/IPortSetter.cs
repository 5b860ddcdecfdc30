namespace NormeZo.DataContract
{
    /// <summary>
    /// Write-only counterpart of IPortResolver; DefaultPortResolver saves each value it receives.
    /// </summary>
    public interface IPortSetter
    {
        int Port { set;  }
    }
}
