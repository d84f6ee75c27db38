using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Phistory
{
    /// <summary>
    /// File based storage of key => byte[] mapping.<BR/>
    ///
    /// A instance of this class keeps a mapping of key => byte array.
    /// The mapping of key => byte array is stored in a file by Add method.
    /// The byte array associated with the specified key can be taken off by Get method.<BR/>
    ///
    /// Two actual files will be used internally and created in the setting directory on
    /// instanciation with
    /// <paramref name="storeName"/>.dat file containing actual data and
    /// <paramref name="storeName"/>.map file containing mapping
    /// (key => (address, length) to <paramref name="storeName"/>.dat
    /// ).
    /// if they already exist, the mapping will be loaded from them.
    ///
    /// </summary>
    public class FileDataStore
    {
        const String EXT_DATAFILE = "dat";
        const String EXT_MAPFILE = "map";

        Hashtable addressTable;// 各画像ファイルへの転送インデックス
        BinaryWriter dataWriter;// 転送インデックスから各画像ファイルへの書き込み
        BinaryReader dataReader;// 転送インデックスから各画像ファイルの読み込み
        String mapFileName;// 転送インデックスを書き込むファイルの名前 

        /// <summary>
        /// Creates a instance with given storeName.
        /// </summary>
        /// <param name="storeName">the name of resultant files</param>
        public FileDataStore(String storeName)
        {
            mapFileName = Util.GetSettingPath() + "\\" + storeName + "." + EXT_MAPFILE;
            string dataFileName = Util.GetSettingPath() + "\\" + storeName + "." + EXT_DATAFILE;
            // Both files must exist and be non-empty to be reloaded; otherwise both are deleted,
            // so a map never points into a data file it was not saved with.
            if (File.Exists(dataFileName) && (new System.IO.FileInfo(dataFileName).Length != 0) &&
                File.Exists(mapFileName) && (new System.IO.FileInfo(mapFileName).Length != 0))
            {
                // Loaded entries keep the addresses they had when the map was saved, so the data
                // file must be the one that was open at that time.
                addressTable = (Hashtable)Util.LoadFromBinaryFile(mapFileName);
            }
            else
            {
                if (File.Exists(dataFileName))
                {
                    File.Delete(dataFileName);
                }
                if (File.Exists(mapFileName))
                {
                    File.Delete(mapFileName);
                }
                addressTable = new Hashtable(100000);
            }
            // Reader and writer share this one stream and its position, so every operation must
            // seek before it reads or writes.
            FileStream fs = new FileStream(dataFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            dataWriter = new BinaryWriter(fs);
            dataReader = new BinaryReader(fs);
        }

        /// <summary>
        /// This is a destructor.
        /// Saves kye => (address, length) mapping,
        /// and closes all IO streams.
        /// </summary>
        ~FileDataStore()
        {
            // The map is written only here; entries added since the last save exist in the data
            // file but not in the map file until this runs.
            if ((addressTable != null) && (mapFileName != null))
            {
                Util.SaveToBinaryFile(addressTable, mapFileName);
            }
            if (dataWriter != null)
            {
                dataWriter.Close();
            }
            if (dataReader != null)
            {
                dataReader.Close();
            }
        }

        /// <summary>
        /// 各画像ファイルへの転送インデックスを追加します。
        /// </summary>
        /// <param name="key"></param>
        /// <param name="bytes"></param>
        public void Add(String key, byte[] bytes)
        {
            lock (this)
            {
                // Get may have left the shared stream anywhere, so seek to the end before taking
                // the address for the new block.
                dataWriter.BaseStream.Seek(0, SeekOrigin.End);
                Partition p = new Partition(dataWriter.BaseStream.Position, bytes.Length);
                // Hashtable.Add throws on a duplicate key before any bytes are written, so a
                // rejected key leaves the data file unchanged.
                addressTable.Add(key, p);
                dataWriter.Write(bytes);
                dataWriter.Flush();
            }
        }

        /// <summary>
        /// 各画像ファイルへの転送インデックスから、指定された画像ファイルのインデックスを削除します。
        /// </summary>
        /// <param name="key"></param>
        public void Remove(String key)
        {
            // Only the mapping is dropped; the bytes stay in the data file and their space is not
            // reused.
            addressTable.Remove(key);
        }

        /// <summary>
        /// 指定された画像ファイル(key)に対応するバイト配列を返す。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public byte[] Get(String key)
        {
            lock (this)
            {
                // The Hashtable indexer gives null for an unknown key, so Get returns null instead
                // of throwing.
                Partition p = (Partition)addressTable[key];
                if (p == null)
                {
                    return null;
                }
                dataReader.BaseStream.Seek(p.address, SeekOrigin.Begin);
                return dataReader.ReadBytes(p.length);
            }
        }

        /// <summary>
        /// 指定された画像ファイルが登録されているか
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Contains(String key)
        {
            return addressTable.Contains(key);
        }
    }

    /// <summary>
    /// Instances are written to the map file by BinaryFormatter, so renaming or retyping these
    /// fields stops existing map files from loading.
    /// </summary>
    [Serializable()]
    class Partition
    {
        public Partition(long address, int length)
        {
            this.address = address;
            this.length = length;
        }

        public long address;
        public int length;
    }
}
