namespace fennoren.asdu.common.Interfaces
{
    /// <summary>
    /// Names of the product matrix database: the product's own copy and the global one in the
    /// cloud store, and the local file name.
    /// </summary>
    public interface IProductMatrixProvider
    {
        string PrimaryRemoteProductMatrixFilename { get; }
        string SecondaryRemoteProductMatrixFilename { get; }
        string LocalProductMatrixFilename { get; }
    }
}
