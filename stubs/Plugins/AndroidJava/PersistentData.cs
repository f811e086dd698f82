// Stand-in for the game's Android Java class PersistentData (the Java side can't run here): it keeps
// the named text files, encrypted with the pass phrase, in an internal and an external folder under
// Application.persistentDataPath, and reports a device id. AndroidJavaClass reaches it by name.
// Own code, written from the game's calls.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace AndroidJava
{
	public static class PersistentData
	{
		static string Folder(bool external)
		{
			string dir = Path.Combine(Application.persistentDataPath, external ? "external" : "internal");
			Directory.CreateDirectory(dir);
			return dir;
		}

		static Aes Cipher(string passPhrase, byte[] salt)
		{
			Aes aes = Aes.Create();
			aes.Key = Rfc2898DeriveBytes.Pbkdf2(passPhrase ?? "", salt, 1000, HashAlgorithmName.SHA256, 32);
			aes.IV = new byte[16];
			Array.Copy(salt, aes.IV, 16);
			return aes;
		}

		static bool Save(bool external, string filename, string passPhrase, string fileText)
		{
			try
			{
				byte[] salt = RandomNumberGenerator.GetBytes(16);
				using (Aes aes = Cipher(passPhrase, salt))
				{
					byte[] body = aes.EncryptCbc(Encoding.UTF8.GetBytes(fileText ?? ""), aes.IV);
					byte[] all = new byte[salt.Length + body.Length];
					salt.CopyTo(all, 0);
					body.CopyTo(all, salt.Length);
					File.WriteAllBytes(Path.Combine(Folder(external), filename), all);
				}
				return true;
			}
			catch (IOException) { return false; }
		}

		static string Read(bool external, string filename, string passPhrase)
		{
			string file = Path.Combine(Folder(external), filename);
			if (!File.Exists(file)) return null;
			try
			{
				byte[] all = File.ReadAllBytes(file);
				byte[] salt = new byte[16];
				Array.Copy(all, salt, 16);
				using (Aes aes = Cipher(passPhrase, salt))
					return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(all, 16, all.Length - 16), aes.IV));
			}
			catch (Exception e) when (e is CryptographicException || e is ArgumentException || e is IOException)
			{
				return null;
			}
		}

		public static string getAndroidID() { return SystemInfo.deviceUniqueIdentifier; }

		public static bool saveEncryptedTextFileInternal(string filename, string passPhrase, string fileText) { return Save(false, filename, passPhrase, fileText); }
		public static bool saveEncryptedTextFileExternal(string filename, string passPhrase, string fileText) { return Save(true, filename, passPhrase, fileText); }
		public static string getEncryptedTextFileInternal(string filename, string passPhrase) { return Read(false, filename, passPhrase); }
		public static string getEncryptedTextFileExternal(string filename, string passPhrase, string dataPath) { return Read(true, filename, passPhrase); }
		public static bool encryptedTextFileExistsInternal(string filename) { return File.Exists(Path.Combine(Folder(false), filename)); }
		public static bool encryptedTextFileExistsExternal(string filename) { return File.Exists(Path.Combine(Folder(true), filename)); }
		public static void encryptedTextFileDeleteInternal(string filename) { File.Delete(Path.Combine(Folder(false), filename)); }
		public static void encryptedTextFileDeleteExternal(string filename) { File.Delete(Path.Combine(Folder(true), filename)); }
	}
}
