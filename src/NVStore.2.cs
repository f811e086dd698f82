/// <summary>
/// Contracts for a file-backed string store with read and commit, and for objects saved to and
/// loaded from NVStore groups.
/// </summary>
internal interface IFileStore
{
    bool Read();
    bool CommitWrites();

    bool IsValid();

    string GetData();
    void SetData(string thedata);
}

internal interface IPersistent
{
    bool Store(NVStore.NGroup toGroup);
    bool Load(NVStore.NGroup fromGroup);
    void PostLoad();
}
