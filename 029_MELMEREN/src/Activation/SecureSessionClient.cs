/*
 * Runs the client side of an encrypted session. Each instance loads an RSA public key and creates
 * its own random Rijndael session key and IV. BeginSession serializes that key and IV, encrypts
 * them with RSA in 16-byte chunks and hands the chunks to the server. Request then encrypts
 * payloads with the session key, decrypts the server's reply and checks the reply's RSA signature.
 * WriteData and ReadData store SessionData under two nested encryption layers, and every server
 * call returns StateError when no server was supplied.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace MELMEREN.Activation
{
	internal class SecureSessionClient
	{
		/// <summary>
		/// Returns a new array holding count bytes of ary, starting at index.
		/// </summary>
		private static byte[] __GetArySlice(byte[] ary, int index, int count)
		{
			byte[] data = new byte[count];
			System.Array.Copy(ary, index, data, 0, count);
			return data;
		}

		private static byte[][] CreateKeyExchange(AsymmetricKeyExchangeFormatter form, byte[] key)
		{
			// Ceiling division into chunks, so a 56-byte key gives (56+15)/16 = 4 chunks, and an
			// empty key gives none.
			int count = (key.Length + SecureSessionClient.__keMaxLength - 1) / SecureSessionClient.__keMaxLength;

			byte[][] retval = new byte[count][];

			int index = 0;
			int length = key.Length;
			int pos = 0;
			while (index < count)
			{
				// Every chunk is full except the last, which takes the remainder, for example 56
				// bytes split as 16, 16, 16, 8.
				int size = (length > SecureSessionClient.__keMaxLength ? SecureSessionClient.__keMaxLength : length);

				// Each chunk is encrypted separately, so the receiver must decrypt the chunks in
				// array order and join them.
				retval[index] = form.CreateKeyExchange(__GetArySlice(key, pos, size));

				length -= size;
				pos += size;

				++index;
			}

			return retval;
		}

		#region Member Fields
		private const string EncryptedPublicKeyXml = "ModsdhM708tiHk6kJ96hh5RCHpoBEUE9fOo2RrhAsaj75zfOt630QF/kVhlznrKaLmWC4nRmvEeMku6c1mWf1ObeORQBjkkBfzdpePCH5AQrOr+L4orhzwwGSD0anTYLL22q2mnUHdeeTtpyNulACoieqD2g3NqhQTXUWVxTUyd7MVnmW4LQXutu5Irc7ilxibk8k41aKDqB0aD31XEhCJtBsiO19Cpj6UcVTIudRBLCHN8wJ0ZhnUCElyDuPoPfGPFVDJ62UsfmpJ/e1Jl6qhj4wJI5a68HsjGGADIx8/c7LJ280x3czFMDSUQrsoqxKiQ4i1nZIK+V9zzuAmxklw==";
		/// <summary>
		/// Chunk size, in bytes, used when splitting the session key data for RSA key exchange.
		/// </summary>
		private const int __keMaxLength = 16;
		private const string SHA1_OID = "1.3.14.3.2.26";

		private ISecureSessionServer server;
		private RSACryptoServiceProvider rsa;
		private RijndaelManaged sessionCrypto;
		#endregion

		#region Construction
		public SecureSessionClient(ISecureSessionServer server)
			: this()
		{
			this.server = server;
		}

		private static RSACryptoServiceProvider CreateRSACryptoService()
		{
			CspParameters parms = new CspParameters();
			parms.KeyContainerName = "MELMEREN_KeyContainer";
			parms.Flags = CspProviderFlags.UseMachineKeyStore;
			return new RSACryptoServiceProvider(parms);
		}

		public SecureSessionClient()
		{
			try
			{
				// Tries the named machine-store container first. If that throws, the fallback sets
				// the static UseMachineKeyStore flag, which affects every RSACryptoServiceProvider
				// created later in the process.
				this.rsa = CreateRSACryptoService();
			}
			catch (CryptographicException)
			{
				RSACryptoServiceProvider.UseMachineKeyStore = true;

				this.rsa = new RSACryptoServiceProvider();
			}

			// Loads the key that VerifyData checks server signatures against, replacing whatever
			// key the provider held.
			this.rsa.FromXmlString(CryptoManager.Decrypt(EncryptedPublicKeyXml));

			this.sessionCrypto = new RijndaelManaged();

			// The key and IV are fixed for the instance's lifetime and are reused by Request,
			// WriteData and BeginSession.
			this.sessionCrypto.GenerateKey();
			this.sessionCrypto.GenerateIV();
		}
		#endregion

		#region Helpers
		#region Session Management
		public SessionResult BeginSession()
		{
			if (this.server == null)
			{
				return SessionResult.StateError;
			}

			// Create our cryptography functions
			RSAPKCS1KeyExchangeFormatter exchangeFormat = new RSAPKCS1KeyExchangeFormatter(this.rsa);

			// Encode the session encryption key
			SessionKey key;
			key.Key = this.sessionCrypto.Key;
			key.IV = this.sessionCrypto.IV;

			byte[] keyData;

			// Encode key to byte array
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);

			// Layout is int32 key length, int32 IV length, key bytes, IV bytes, for example
			// 4+4+32+16 = 56 bytes.
			writer.Write(key.Key.Length);
			writer.Write(key.IV.Length);
			writer.Write(key.Key);
			writer.Write(key.IV);
			writer.Flush();
			stream.Flush();
			keyData = new byte[stream.Length];
			writer.Close();
			stream.Close();

			// GetBuffer returns the whole internal array, which can be longer than the data, so
			// only stream.Length bytes are copied.
			System.Array.Copy(stream.GetBuffer(), 0, keyData, 0, keyData.Length);

			// Pass the session key off to the server
			return this.server.BeginSession(CreateKeyExchange(exchangeFormat, keyData));
		}

		public SessionResult EndSession()
		{
			if (this.server == null)
			{
				return SessionResult.StateError;
			}

			return this.server.EndSession();
		}
		#endregion

		#region Data Processing
		public SessionResult Request(byte[] data, out SessionData response)
		{
			response = new SessionData();

			if (this.server == null)
			{
				return SessionResult.StateError;
			}

			// Encrypt the given ciphercode
			SessionData cipherData;
			cipherData.Data = data;
			// Outgoing data carries no signature, because only server replies are verified.
			cipherData.ServerSignature = null;

			byte[] encodedCipher = cipherData.Encrypt(this.sessionCrypto);

			// Get the server's response
			byte[] encodedResponse;
			SessionResult result = this.server.Request(encodedCipher, out encodedResponse);

			if (result == SessionResult.Success)
			{
				// Decrypt our data from the server
				result = response.Decrypt(this.sessionCrypto, encodedResponse);

				if (result == SessionResult.Success)
				{
					// Verify the response signature
					if (this.VerifyData(response) == false)
					{
						// Clears the reply so the caller never receives data whose signature
						// failed.
						response = new SessionData();

						return SessionResult.SignatureError;
					}
				}
			}

			return result;
		}
		#endregion

		#region IO
		public void WriteData(Stream stream, SessionData data)
		{
			// Encrypt our session encryption key
			CryptoStream cs0 = new CryptoStream(stream, CryptoManager.DefaultCrypto.CreateEncryptor(), CryptoStreamMode.Write);
			BinaryWriter bw = new BinaryWriter(cs0);
			// Writes the same length-prefixed key layout as BeginSession, so ReadData can rebuild
			// the key before reading the inner layer.
			bw.Write(this.sessionCrypto.Key.Length);
			bw.Write(this.sessionCrypto.IV.Length);
			bw.Write(this.sessionCrypto.Key);
			bw.Write(this.sessionCrypto.IV);
			bw.Flush();

			// Encrypt our data
			CryptoStream cs1 = new CryptoStream(cs0, this.sessionCrypto.CreateEncryptor(), CryptoStreamMode.Write);
			BinaryWriter bw1 = new BinaryWriter(cs1);
			data.Write(bw1);
			bw1.Flush();
			// Finalizes the inner layer, which is needed before the written data can be decrypted.
			cs1.FlushFinalBlock();
		}

		public void ReadData(Stream stream, out SessionData data)
		{
			// The key comes from the stream, not from this instance, so data written by another
			// instance can still be read.
			RijndaelManaged session = new RijndaelManaged();
			CryptoStream cs0 = new CryptoStream(stream, CryptoManager.DefaultCrypto.CreateDecryptor(), CryptoStreamMode.Read);
			BinaryReader br = new BinaryReader(cs0);
			int keySize = br.ReadInt32();
			int ivSize = br.ReadInt32();
			byte[] keyData = new byte[keySize];
			byte[] ivData = new byte[ivSize];
			br.Read(keyData, 0, keyData.Length);
			br.Read(ivData, 0, ivData.Length);

			session.Key = keyData;
			session.IV = ivData;

			CryptoStream cs1 = new CryptoStream(cs0, session.CreateDecryptor(), CryptoStreamMode.Read);
			BinaryReader br1 = new BinaryReader(cs1);

			data = new SessionData();
			data.Read(br1);
		}
		#endregion

		#region Security Checking
		/// <summary>
		/// Hashes Data with SHA1 and checks ServerSignature with the RSA public key. SHA1_OID names
		/// the hash algorithm for VerifyHash.
		/// </summary>
		public bool VerifyData(SessionData data)
		{
			byte[] signatureData = data.Data;
			SHA1CryptoServiceProvider t = new SHA1CryptoServiceProvider();
			byte[] hashedData = t.ComputeHash(signatureData);
			byte[] signature = data.ServerSignature;

			return this.rsa.VerifyHash(hashedData, SHA1_OID, signature);
		}
		#endregion
		#endregion
	}
}
