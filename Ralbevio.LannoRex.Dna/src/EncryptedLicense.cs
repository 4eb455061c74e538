/*
 * Holds a licence key, serial number and product info, and provides a static checksum of up to
 * three decimal digits for any string, based on a shift-add-xor hash.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using Ralbevio.LannoRex.Dna.Properties;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna
{
    /// <summary>
    /// The EncryptedLicense class provides data storage for licence information
    /// </summary>
    internal class EncryptedLicense : License
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptedLicense"/> class.
        /// </summary>
        /// <param name="key">The key of the licence</param>
        /// <param name="serialNo">The serial no.</param>
        /// <param name="productInfo">The product info.</param>
        public EncryptedLicense(string key, int serialNo, string productInfo)
        {
            // Values are stored as given, without validation.
            this._key = key;
            this._serialNo = serialNo;
            this._productInfo = productInfo;
        }

        private string _key;
        /// <summary>
        /// Gets the license key.
        /// </summary>
        /// <value>The license key.</value>
        public override string LicenseKey { get { return this._key; } }

        private string _productInfo;
        /// <summary>
        /// Gets the product info.
        /// </summary>
        /// <value>The product info.</value>
        public string ProductInfo { get { return this._productInfo; } }

        private int _serialNo;
        /// <summary>
        /// Gets the serial no.
        /// </summary>
        /// <value>The serial no.</value>
        public int SerialNo { get { return this._serialNo; } }

        /// <summary>
        /// Disposes of resources as needed.
        /// </summary>
        public override void Dispose()
        {
            // Nothing is held that needs releasing; the call only keeps a finalizer from running.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calculates a check-sum of at most three decimal digits for a given string
        /// </summary>
        ///<param name="input">The string to check</param>
        ///<returns>A string of up to 3 digits holding the hash value of the input string</returns>
        public static string Checksum(string input)
        {
            // A null input hashes to 0 and gives "0". The remainder lies between -999 and 999, so
            // Abs brings it to 0..999. The result is not zero-padded, so 7 gives "7". For example,
            // "A" hashes to 177636, which gives "636".
            int hash = input == null ? 0 : HashString(input);
            hash = System.Math.Abs(hash % 1000);
            return hash.ToString(CultureInfo.InvariantCulture);
        }

        private static int HashString(string szStr)
        {
            // For each character the hash is multiplied by 33 through the shift-and-add and then
            // xored with the character code. The int arithmetic wraps on overflow, so long inputs
            // can give negative hashes.
            int hash = 5381;
            for (int i = 0; i < szStr.Length; i++)
            {
                // Worked example for "A": (5381 << 5) + 5381 = 177573, and 177573 ^ 65 = 177636.
                hash = ((hash << 5) + hash) ^ (int)szStr[i];
            }
            return hash;
        }
    }
}
