/*
 * Holds one text blob in memory and persists it as a plain file at the archive path through
 * System.IO. Read loads the whole file and marks it valid only if the file exists. CommitWrites
 * replaces the file with the current text.
 */
using System.IO;

public class FlatFile : IFileStore
{
	private string data;
	private bool isValid;
	private string archiveName;

	public FlatFile(string _archiveName)
	{
		archiveName = _archiveName.Clone() as string;
		isValid = false;
		data = null;
	}
	
	public FlatFile(string _archiveName, string _data)
	{
		archiveName = _archiveName.Clone() as string;
		isValid = false;
		data = _data;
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

	public bool Read()
	{
		isValid = false;
		FileInfo saveFile = new FileInfo(archiveName);
		if(saveFile.Exists)
		{
			StreamReader reader = saveFile.OpenText();
			try { data = reader.ReadToEnd(); }
			finally { reader.Close(); }
			isValid = true;
		}
		
		return isValid;
	}

	/// <summary>
	/// Deletes any existing file and recreates it, so the file ends up holding exactly the current
	/// text. It returns true whenever no exception is thrown, and I/O errors propagate as
	/// exceptions.
	/// </summary>
	public bool CommitWrites()
	{
		StreamWriter writer;

		FileInfo saveFile = new FileInfo(archiveName);
		if(!saveFile.Exists)
		{
		    writer = saveFile.CreateText();
		}
		else
		{
			saveFile.Delete();
	   		writer = saveFile.CreateText();
		}
		
		try { writer.Write(data); }
	    finally { writer.Close(); }
		
		return true;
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
