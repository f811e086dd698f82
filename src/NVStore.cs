/*
 * Keeps a tree of named string values in memory and saves it as XML through a file store. Each
 * NGroup holds child groups and values keyed by name, with ints and floats kept as
 * invariant-culture text. Serialize writes a group's values first and then its non-empty children,
 * and Deserialize reads them back in the same order with a small state machine. The Profile
 * chooses the backing stores: an encrypted primary plus an encrypted backup for player data, or
 * one flat file under persistentDataPath for config. Read loads the primary, falls back to the
 * backup, and rebuilds Root from the root element; Commit serializes Root and writes every store.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Globalization;

// NVStore

// a hierarchical name-value store.

public class NVStore
{
  // Some content in the database 
  // is secure, and other content is less
  // sensitive.
  public enum Profile
  {
    /// <summary>
    /// Stored as an encrypted primary copy plus an encrypted backup copy.
    /// </summary>
    PLAYER_DATA,
    /// <summary>
    /// Stored as a single flat file under persistentDataPath, with no backup.
    /// </summary>
    CONFIG
  };

  // Two files are maintained, either encrypted or
  // with just a text format. 
  private IFileStore file;
  /// <summary>
  /// Null for the CONFIG profile and the one-argument constructor; Read and Commit skip it when
  /// null.
  /// </summary>
  private IFileStore backupFile;

  /// <summary>
  /// One node of the tree. Children and values live in separate dictionaries, so the same name can
  /// be both a group and a value.
  /// </summary>
  public class NGroup
  {
    Dictionary<string, NGroup> children; 			// named child groups
    Dictionary<string, string> values; 			  // a named value
    public string groupType;					// type (polymorphic variant) of this group
    
    public NGroup() {
      children = new Dictionary<string, NGroup>();
      values = new Dictionary<string, string>();
      groupType = null;
    }
    
    public NGroup(string grouptype) {
      children = new Dictionary<string, NGroup>();
      values = new Dictionary<string, string>();
      // A null type means Serialize writes no "type" attribute for this group.
      groupType = grouptype != null ? grouptype.Clone() as string : null ;
    }
    
    public string GroupType {
      get { return groupType; }
      set { groupType = value; }
    }
    
    public NGroup AddGroup(string name, string grouptype) {
      NGroup newGroup = new NGroup(grouptype);
      // Removing first makes AddGroup replace an existing child and its whole subtree with a new
      // empty group instead of throwing on a duplicate key.
      children.Remove(name);			// in case new one arrives
      children.Add(name, newGroup);
      return newGroup;
    }
    
    public NGroup AddGroup(string name) {
      NGroup newGroup = new NGroup();
      children.Remove(name);			// in case new one arrives
      children.Add(name, newGroup);
      return newGroup;
    }
    
    public NGroup GetGroup(string name) {
      NGroup theGroup = null;
      children.TryGetValue(name, out theGroup);
      return theGroup;
    }
    
    public void AddValue(string name, string thevalue) {
      values.Remove(name);
      // A null value is stored as the text "(null)", so GetValue returns that text and not null.
      values.Add(name, thevalue != null ? thevalue : "(null)" );
    }
    
    public void AddValue(string name, int thevalue) {
      values.Remove(name);
      // Invariant culture writes 2.5f as "2.5" on any device locale, which is the format the parse
      // in GetValueFloat expects.
      values.Add(name, 
		 thevalue.ToString(CultureInfo.InvariantCulture.NumberFormat));
    }
    
    public void AddValue(string name, float thevalue) {
      values.Remove(name);
      values.Add(name, 
		 thevalue.ToString(CultureInfo.InvariantCulture.NumberFormat));
    }
    
    /// <summary>
    /// Returns null when no value has that name.
    /// </summary>
    public string GetValue(string name) {
      string thevalue = null;
      values.TryGetValue(name, out thevalue);
      return thevalue;
    }
    
    public int GetValueInt(string name, int defaultValue = 0) {
      int thevalue = defaultValue;
      string temp;
      // The default is used only when the key is absent; int.Parse throws a FormatException if the
      // stored text is not an integer.
      if (values.TryGetValue(name, out temp))
	thevalue = int.Parse(temp, CultureInfo.InvariantCulture.NumberFormat);
      return thevalue;
    }
    
    public float GetValueFloat(string name, float defaultValue = 0f) {
      float thevalue = defaultValue;
      string temp;
      if (values.TryGetValue(name, out temp))
	thevalue = float.Parse(temp, CultureInfo.InvariantCulture.NumberFormat);
      return thevalue;
    }
    
    public HashSet<string> GetChildKeySet() {
      // Returns a separate set, so callers can add or remove children while they loop over the
      // keys.
      HashSet<string> rval = new HashSet<string>();
      foreach (KeyValuePair<string, NGroup> pair in children) { rval.Add(pair.Key); }
      return rval;
    }
    
    public HashSet<string> GetValueKeySet() {
      HashSet<string> rval = new HashSet<string>();
      foreach (KeyValuePair<string, string> pair in values) { rval.Add(pair.Key); }
      return rval;
    }
    
    // only write the data out if it has prospective recipient
    public bool Serialize(XmlTextWriter w) {
      // Writes into the element the caller has already opened (Group or root). The type attribute
      // goes first because attributes must come before any child content.
      bool ok = true;
      if (groupType != null ) {
	w.WriteAttributeString("type", groupType);
      }

      // named values go before named groups, because
      // this allows us to guarantee that any named value are ready 
      // before parsing of named groups are started - 
      // there are dependencies for restoring game state 
      foreach (KeyValuePair<string, string> pair in values) {
	// Empty values are not written, so after a Read they are absent and GetValue returns null for
	// them.
	if (!string.IsNullOrEmpty(pair.Value))
	  {
	    w.WriteStartElement("Value");
	    w.WriteAttributeString("name", pair.Key);
            w.WriteString(pair.Value);
	    w.WriteEndElement();
	  }
      }

      foreach (KeyValuePair<string, NGroup> pair in children) {
	// A child with neither values nor children is left out, so an empty group made by AddGroup is
	// gone after a save and reload.
	if ((pair.Value.children.Count > 0) || (pair.Value.values.Count > 0)) 
	  {
            w.WriteStartElement("Group");
            w.WriteAttributeString("name", pair.Key);
            ok &= pair.Value.Serialize(w);
            w.WriteEndElement();
          }
      }
      return ok;
    }
    
    /// <summary>
    /// Called with the reader on this group's start tag; it reads nodes until this group's end tag.
    /// name holds the Value whose text is still to come, and is null between elements. Example: for
    /// &lt;Value name="hp"&gt;2.5&lt;/Value&gt; the Element sets name to "hp", the Text adds
    /// hp=2.5, and the EndElement clears name; the next EndElement, seen with name null, is this
    /// group's own closing tag, so the method returns.
    /// </summary>
    public void Deserialize(XmlTextReader reader) {
      string name = null;
      while (reader.Read()) 
	{
	  switch (reader.NodeType) 
	    {
	    case XmlNodeType.Element: 
	      // since we write NamedValues before Groups, we know that deserialization
	      // occurs in the same order (and without cycles)          
	      if (name != null) Debug.LogError("malformed NVStore XML");
	      name = reader.GetAttribute("name");
	      string grouptype = reader.GetAttribute("type"); 		// return null if not found 
	      // The recursive call reads through the subgroup's end tag, so name is cleared here and
	      // not by an EndElement. A self-closing Group has no content, so no recursion happens for
	      // it.
	      if (reader.Name.CompareTo("Group") == 0 && name != null) {
		NGroup subgroup = AddGroup(name, grouptype);
		if (!reader.IsEmptyElement) subgroup.Deserialize(reader);
		name = null;
	      }
	      else if (reader.Name.CompareTo("Value") == 0 && name != null) {
	      } 
	      else {
		Debug.LogError("malformed NVStore XML");
	      } 
	      break;
	      
	    case XmlNodeType.Text: 
	      // using this to populate Value strings
	      if (name == null) Debug.LogError("malformed NVStore XML");
	      // If a name appears twice, the first text is kept; this differs from AddValue, which
	      // replaces.
	      if (!values.ContainsKey(name)) values.Add(name, reader.Value);
	      break;
	      
	    case XmlNodeType.Comment:
	      break;
	      
	    case XmlNodeType.EndElement: 
	      if (name != null) { name = null; }
	      else { return; } // all closed
	      break;
	    }
	}
    }
  }

  /// <summary>
  /// Root starts empty; call Read to load saved content. PLAYER_DATA passes fileName to
  /// EncryptedFile as given, while CONFIG joins it to persistentDataPath.
  /// </summary>
  public NVStore(string fileName, Profile profile, string encryptionPassPhrase) {
    if (profile == Profile.PLAYER_DATA) {
      file = new EncryptedFile(fileName, encryptionPassPhrase, false);
      backupFile = new EncryptedFile(fileName, encryptionPassPhrase, true);
    }
    else if (profile == Profile.CONFIG) {
      string fullyQualifiedPath = Path.Combine(Application.persistentDataPath, fileName);
      file = new FlatFile(fullyQualifiedPath);
      backupFile = null;
    }

    root = new NGroup();
  }

  /// <summary>
  /// Same storage as the CONFIG profile: a flat file under persistentDataPath with no backup.
  /// </summary>
  public NVStore(string fileName) {
    string fullyQualifiedPath = Path.Combine(Application.persistentDataPath, fileName);
    file = new FlatFile(fullyQualifiedPath);
    root = new NGroup();
    backupFile = null;
  }

  public static bool Exists(string fileName, Profile profile) {
    if (profile == Profile.PLAYER_DATA) {
      // True if either encrypted copy exists, because Read can load from the backup alone.
      return (EncryptedFile.Exists(fileName, false) || EncryptedFile.Exists(fileName, true));
    }
    else if (profile == Profile.CONFIG) {
      string fullyQualifiedPath = Path.Combine(Application.persistentDataPath, fileName);
      return File.Exists(fullyQualifiedPath);
    } else {
      return false;
    }
  }

  public static void Delete(string fileName, Profile profile) {
    if (profile == Profile.PLAYER_DATA) {
      // Removes both the primary and the backup copy, so a later Read has nothing to fall back on.
      EncryptedFile.Delete(fileName, false);
      EncryptedFile.Delete(fileName, true);
    } else if (profile == Profile.CONFIG) {
      string fullyQualifiedPath = Path.Combine(Application.persistentDataPath, fileName);
      File.Delete(fullyQualifiedPath);
    }
  }
  
  public bool Read() {
    IFileStore openFile = file;
    // The backup is read only when the primary fails. If both fail, Read returns false and leaves
    // root unchanged.
    bool ok = openFile.Read();
    if (!ok && backupFile != null) {
      openFile = backupFile;
      ok = openFile.Read();
    }

    if (ok) {
      XmlTextReader reader = null;
      try 
	      {
          // The stored text is turned back into UTF-8 bytes so XmlTextReader can read it as a
          // stream.
          MemoryStream stream = new MemoryStream(StringToUTF8ByteArray(openFile.GetData()));
		      reader = new XmlTextReader(stream);
		      // Drops the whitespace nodes that the indented output of Commit places between
		      // elements.
		      reader.WhitespaceHandling = WhitespaceHandling.None;  // see explicit "surface" commands during serialization
		      while (reader.Read()) 
		        {
		          switch (reader.NodeType)
		            {
		            case XmlNodeType.Element:
		              // Only an element named "root" replaces root. If the data has no such
		              // element, the old tree is kept even though Read returns true.
		              if (reader.Name.CompareTo("root") == 0) {
	                 root = new NGroup();
		               root.Deserialize(reader);
		              }
		              break;
		            default:
		              break;
		            }
		        }
	      } finally 
	      {
	        // The reader is closed even when parsing throws; the exception still reaches the
	        // caller.
	        if (reader != null)
	          reader.Close(); 
	      }
    }
    
    return ok;    
  }

  private string UTF8ByteArrayToString(byte[] characters)
  {
    UTF8Encoding encoding = new UTF8Encoding();
    return encoding.GetString(characters);
  }

  private byte[] StringToUTF8ByteArray(string pXmlString)
  {
    UTF8Encoding encoding = new UTF8Encoding();
    return encoding.GetBytes(pXmlString);
  }
  
  // Write the xml-fied stuff to a file
  public bool Commit() {
    // The whole tree is serialized in memory before any store is touched, so nothing is written if
    // Serialize reports failure.
    bool ok = true;
    MemoryStream stream = new MemoryStream();
    XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
    writer.Formatting = Formatting.Indented;                // need that to write surfaces
    writer.WriteStartElement("root");
    ok &= root.Serialize(writer);
    writer.WriteEndElement();
    writer.Close();
    stream = (MemoryStream)writer.BaseStream;
    string xmlString = UTF8ByteArrayToString(stream.ToArray());
    
    if (ok) {
      file.SetData(xmlString);
      // A failed primary write does not stop the backup write; the result is false if either one
      // fails.
      ok &= file.CommitWrites();
      if (backupFile != null) {
        backupFile.SetData(xmlString);
	ok &= backupFile.CommitWrites();
      }
    }
    
    return ok;
  }
  
  // the root node in the database
  private NGroup root = null;
  
  // the root node in the database
  public NGroup Root { 
    // Returns the live tree. Edits stay in memory until Commit is called.
    get { return root; }
  }
  
}

/// <summary>
/// Contracts for a file-backed string store with read and commit, and for objects saved to and
/// loaded from NVStore groups.
/// </summary>
internal interface IFileStore
{
    /// <summary>
    /// As NVStore uses it, Read loads stored text into memory and GetData returns it; SetData
    /// stages text that CommitWrites then writes out.
    /// </summary>
    bool Read();
    bool CommitWrites();

    bool IsValid();

    string GetData();
    void SetData(string thedata);
}

/// <summary>
/// Load receives the group that Store filled. ObjectSerializer.Deserialize calls PostLoad in a
/// second pass, after every saved object has been created and loaded.
/// </summary>
internal interface IPersistent
{
    bool Store(NVStore.NGroup toGroup);
    bool Load(NVStore.NGroup fromGroup);
    void PostLoad();
}
