using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using MelneBex.PELTERIA.Shared.Exceptions;

namespace MelneBex.PELTERIA.Shared
{
	
	public class Password
	{
		private string m_password = null;
		private string m_key = null;

		public Password()
		{
		}
		public Password(string password)
		{
			m_password = encryptString(password, Key);
		}

		public Password(string password, string key)
		{
			m_key = key;
			m_password = encryptString(password, key);
		}

		public string EncryptedText
		{
			get{return m_password;}
			set{m_password = value;}
		}

		private string Key
		{	
			get 
			{
				// Without an explicit key, the default comes from a constant GUID, so
				// EncryptedText set on an instance must have been made with that same key.
				if(m_key == null)
					m_key = Constants.HHCAPPStartMutexGuid.ToString();
				return m_key;
			}
		}

		public string getDecryptedText()
		{
			return decryptString(m_password, Key);
		}
		
		public override bool Equals(Object pwd)
		{
			if(pwd == null)
				return false;


			// Types other than string and Password throw instead of returning false.
			if(pwd is System.String)
			{
				if(getDecryptedText().Equals(pwd))
					return true;
				else
					return false;
			}
			else if(pwd is Password)
			{
				// Decrypts the other instance and reuses the string branch, so instances with
				// different keys are equal when their plain texts match.
				if( Equals(((Password)pwd).getDecryptedText()) )
					return true;
				else
					return false;
			}
			else
				throw new InvalidPasswordException("Can not compare passwords! Password supplied is of type:" + pwd.GetType().ToString()); 
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		private string encryptString(string InputText, string Password)
		{
			try
			{
				// Create a new instance of the RijndaelManaged 
				// class.  This generates a new key and initialization  
				// vector (IV). 
				
				RijndaelManaged RijndaelCipher = new RijndaelManaged(); 
				// Encode the string.
				Byte[] PlainText = System.Text.Encoding.Unicode.GetBytes(InputText); 
				// The salt is the ASCII digits of the key's length, e.g. a 12-character key gives
				// salt "12". decryptString must build it the same way or decryption fails.
				System.Byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString());
				// Derive a key from Password and Salt, 
				// then get 32 bytes for the key and 16 bytes for the IV: 
				PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt); 
				// Create an encryptor using our derived secret key. 
				ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
				// Create a stream that will hold the encrypted bytes 
				MemoryStream memoryStream = new MemoryStream();
				// Create a stream that will process data on its way to the MemoryStream 
				CryptoStream cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);

				cryptoStream.Write(PlainText, 0, PlainText.Length);
				// FlushFinalBlock writes the padded last block, so it must run before ToArray or
				// the tail of the cipher text is lost.
				cryptoStream.FlushFinalBlock();
				byte[] CipherBytes = memoryStream.ToArray();
				memoryStream.Close();
				cryptoStream.Close();
				// Convert encrypted result to Base64 
				string EncryptedData = Convert.ToBase64String(CipherBytes);
				// Return encrypted string 
				return EncryptedData;
			}
			catch(Exception x)
			{
				throw new InvalidPasswordException("Failed to encrypt password! Description of the error is: " + x.Message);
			}
		}
	
		private string decryptString(string InputText, string Password)
		{
			try
			{
				RijndaelManaged RijndaelCipher = new RijndaelManaged(); 
				// Convert Base64 strings to byte arrays 
				byte[] EncryptedData = Convert.FromBase64String(InputText);
				byte[] Salt = Encoding.ASCII.GetBytes(Password.Length.ToString()); 
				// Make sure we can decrypt this 
				PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt); // decrypts password field 
				// Create a decryptor from the existing SecretKey bytes. 
				ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16)); 
				MemoryStream memoryStream = new MemoryStream(EncryptedData); 
				// Create a CryptoStream in Read mode for decryption. 
				CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read); 
				// Since at this point we don't know what the size of decrypted data 
				// will be, allocate the buffer long enough to hold EncryptedData; 
				// DecryptedData is never longer than EncryptedData.
				byte[] PlainText = new Byte[EncryptedData.Length];
				int DecryptedCount = cryptoStream.Read(PlainText, 0, PlainText.Length); 
				memoryStream.Close();
				cryptoStream.Close(); 
				// Only the DecryptedCount bytes read are decoded as UTF-16. The rest of the buffer
				// is ignored.
				string DecryptedData = System.Text.Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);
				return DecryptedData;
			}
			catch(Exception x)
			{
				// Any failure, including null input or bad Base64, surfaces as
				// InvalidPasswordException with only the inner message kept.
				throw new InvalidPasswordException("Failed to decrypt password! Description of the error is: " + x.Message);
			}
		}
	}
}
