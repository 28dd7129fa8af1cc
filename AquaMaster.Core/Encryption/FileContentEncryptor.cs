/*
 * Serializes an object with DataContractSerializer, encrypts the XML through DoapEncryptor under a
 * key derived once when the type loads, and puts the fresh random IV in front so Decrypt can take
 * it back from the first 16 bytes. Decrypt reverses these steps, then walks the object graph it
 * read and swaps arrays held in writable generic-interface properties for List<T> instances, so
 * callers can add to them. Encrypt and Decrypt must use the same T for the XML to read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace AquaMaster.Core.Encryption
{
    /// <summary>
    /// Stores an object as its DataContract XML, encrypted with AES under the app's file key; the
    /// file is the random IV followed by the cipher text.
    /// </summary>
    public class FileContentEncryptor : IFileContentEncryptor
    {
        /// <summary>
        /// Computed once per process; the same fixed text gives the same key on every run, so files
        /// written earlier still decrypt.
        /// </summary>
        private static readonly byte[] FileKey = DoapEncryptor.GetHashFromUserInputPassword("AquaMaster.FileContent");

        public byte[] Encrypt<T>(T content)
        {
            byte[] plain;
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, content);
                plain = stream.ToArray();
            }

            byte[] iv = DoapEncryptor.CreateIv();
            byte[] cipher = DoapEncryptor.EncryptPayload(plain, FileKey, iv);
            // The layout is IV then cipher text: 100 plain bytes pad to 112, which gives a
            // 128-byte file; 96 plain bytes gain a full padding block and also come to 112.
            var data = new byte[iv.Length + cipher.Length];
            Array.Copy(iv, data, iv.Length);
            Array.Copy(cipher, 0, data, iv.Length, cipher.Length);
            return data;
        }

        public T Decrypt<T>(byte[] data)
        {
            var iv = new byte[16];
            // Data shorter than 16 bytes makes this copy throw; a wrong key or damaged cipher text
            // throws CryptographicException in DecryptPayload.
            Array.Copy(data, iv, iv.Length);
            byte[] plain = DoapEncryptor.DecryptPayload(SubArray(data, iv.Length), FileKey, iv);
            using (var stream = new MemoryStream(plain))
            {
                var content = (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
                MakeListsGrowable(content);
                return content;
            }
        }

        /// <summary>
        /// DataContractSerializer reads a property typed IList&lt;T&gt; back as a T[], which cannot grow:
        /// such arrays are replaced by a List&lt;T&gt;, through the whole object graph.
        /// </summary>
        private static void MakeListsGrowable(object content)
        {
            // Arrays count as IList here, so an array is walked item by item, but it is only
            // replaced from its owning property below.
            var list = content as IList;
            if (list != null)
            {
                foreach (var item in list)
                {
                    MakeListsGrowable(item);
                }

                return;
            }

            if (content == null || content is string || content.GetType().GetTypeInfo().IsPrimitive)
            {
                return;
            }

            foreach (var property in content.GetType().GetRuntimeProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var value = property.GetValue(content);
                var type = property.PropertyType;
                // Only writable properties whose declared type is a generic interface qualify; for
                // example, an IList<Reading> holding a Reading[] gets a List<Reading> copied from
                // the array.
                if (value is Array && type.GetTypeInfo().IsInterface && type.GetTypeInfo().IsGenericType && property.CanWrite)
                {
                    var listType = typeof(List<>).MakeGenericType(type.GenericTypeArguments[0]);
                    if (type.GetTypeInfo().IsAssignableFrom(listType.GetTypeInfo()))
                    {
                        value = Activator.CreateInstance(listType, value);
                        property.SetValue(content, value);
                    }
                }

                // Recursion goes on into the replaced list, but not into byte arrays or value
                // types.
                if (!(value is byte[]) && value != null && !type.GetTypeInfo().IsValueType)
                {
                    MakeListsGrowable(value);
                }
            }
        }

        private static byte[] SubArray(byte[] data, int start)
        {
            var result = new byte[data.Length - start];
            Array.Copy(data, start, result, 0, result.Length);
            return result;
        }
    }
}
