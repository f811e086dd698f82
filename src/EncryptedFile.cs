/// <summary>
/// Keeps one text blob in memory and moves it to and from a named archive through PlugIns.Instance,
/// passing the pass phrase on every read and write. Callers set the text with SetData or Data and
/// persist it with CommitWrites, or call Read to load it. IsValid reports whether the last Read got
/// text. The static Exists and Delete act on an archive name without needing an instance.
/// </summary>
public class EncryptedFile : IFileStore
{
	private string data;
	private bool isValid;
	private string archiveName;
	private string passPhrase;
	private bool isExternalStorage;

	public EncryptedFile(string _archiveName, string _passPhrase)
	{
		archiveName = _archiveName.Clone() as string;
		passPhrase = _passPhrase.Clone() as string;
		isValid = false;
		data = null;
	}
	
	public EncryptedFile(string _archiveName, string _passPhrase, string _data)
	{
		archiveName = _archiveName.Clone() as string;
		passPhrase = _passPhrase.Clone() as string;
		isValid = false;
		data = _data;
	}
	
	/// <summary>
	/// Only this constructor sets the storage flag; the others leave it false.
	/// </summary>
	public EncryptedFile(string _archiveName, string _passPhrase, bool isExternal)
	{
		archiveName = _archiveName.Clone() as string;
		passPhrase = _passPhrase.Clone() as string;
		isValid = false;
		data = null;
		isExternalStorage = isExternal;
	}

	public string Data 
    {
        get 
        {
            return data.Clone() as string;
        }

        set
        {
			data = value.Clone() as string;
        }
    }

	public static bool Exists( string _archiveName, bool isExternal )
	{
		return PlugIns.Instance.EncryptedTextFileExists(_archiveName, isExternal);
	}

	public static void Delete( string _archiveName, bool isExternal )
	{
		PlugIns.Instance.EncryptedTextFileDelete(_archiveName, isExternal);
	}

	public bool Read()
	{
		// Clearing the flag first means a failed read leaves IsValid false while keeping any
		// earlier data.
		isValid = false;
		string _data = PlugIns.Instance.GetEncryptedTextFile(archiveName, passPhrase, isExternalStorage);
		if(_data != null)
		{
			data = _data.Clone() as string;
			isValid = true;
		}
		
		return isValid;
	}

	public bool CommitWrites()
	{
		return PlugIns.Instance.SaveEncryptedTextFile(archiveName, passPhrase, data, isExternalStorage);
	}

	public string GetData()
	{
		return data.Clone() as string;
	}

	public bool IsValid()
	{
		return isValid;
	}

	public void SetData( string thedata )
	{
		data = thedata.Clone() as string;
	}
}
