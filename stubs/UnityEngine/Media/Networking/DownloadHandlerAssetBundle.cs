// Stand-in for UnityEngine.Networking.UnityWebRequestAssetBundle and DownloadHandlerAssetBundle
// (Unity engine): the downloaded bytes become an AssetBundle; a bundle asked for by version is kept
// in the Caching stand-in and served from there, and a nonzero CRC must match the bytes' CRC-32.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            var handler = new DownloadHandlerAssetBundle(uri, version, crc);
            return new UnityWebRequest(uri) { downloadHandler = handler };
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private static uint[] _crcTable;
        private readonly uint _version;
        private readonly uint _crc;

        /// <summary>
        /// The url argument is not kept. The cache is looked up and filled under the request's url
        /// at send time, together with the version. Unity's handler takes this url as the bundle's
        /// nominal location.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint version, uint crc)
        {
            _version = version;
            _crc = crc;
        }

        public AssetBundle assetBundle { get; private set; }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (www == null)
            {
                throw new NullReferenceException("Cannot get content from a null UnityWebRequest object");
            }
            if (!www.isDone)
            {
                throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            }
            var handler = www.downloadHandler as DownloadHandlerAssetBundle;
            if (handler == null)
            {
                throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerAssetBundle");
            }
            return handler.assetBundle;
        }

        internal override byte[] FromCache(string url)
        {
            return Caching.Find(url, _version);
        }

        internal override string Receive(string url, byte[] body, bool fromCache)
        {
            uint crc = Crc32(body);
            if (_crc != 0 && crc != _crc)
            {
                return "CRC Mismatch. Provided " + _crc.ToString("x") + ", calculated " + crc.ToString("x")
                    + " from data. Will not load AssetBundle '" + url + "'";
            }
            if (!fromCache)
            {
                Caching.Store(url, _version, body);
            }
            assetBundle = new AssetBundle(Path.GetFileName(new Uri(url).AbsolutePath), body);
            return null;
        }

        /// <summary>The CRC-32 (IEEE) of the bytes.</summary>
        private static uint Crc32(byte[] bytes)
        {
            if (_crcTable == null)
            {
                _crcTable = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    _crcTable[i] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in bytes)
            {
                crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return ~crc;
        }
    }
}
