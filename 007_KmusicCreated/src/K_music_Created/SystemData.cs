/*
 * Keeps player settings in static fields and stores them in one file of back-to-back
 * BinaryFormatter records. Init must run first to set the relative path and a two-slot Timbre;
 * Load and Save then open the file under OS.SystemRoot. Load reads the fields in exactly the order
 * Save writes them. Adding or moving a field means changing both together, and files written in
 * the old order will no longer read correctly.
 */
namespace n_MusicSystemData
{
    using n_OS;
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    public static class SystemData
    {
        private static string SysDataPath;
        public static bool StopAfterKeyUp;
        public static int SoundIndex;
        public static int obbligato_number;
        public static int[] Timbre;
        public static int MainVolume;
        public static int SecondVolume;
        public static bool isChanged;
        private static Stream stream;
        private static BinaryFormatter bin;

        public static void Init()
        {
            SysDataPath = "Resource" + OS.PATH_S + "MusicBox" + OS.PATH_S + "系统数据.ser";
            isChanged = false;
            // Load replaces this array with whatever length the file holds.
            Timbre = new int[2];
        }

        public static void Load()
        {
            // FileMode.Open throws if the file is absent, before any field is changed, so the
            // values from Init remain.
            stream = File.Open(OS.SystemRoot + SysDataPath, FileMode.Open);
            bin = new BinaryFormatter();
            // The binder limits deserialization to bool, int and int[], the only types Save
            // writes.
            bin.Binder = new PrimitiveBinder();
            StopAfterKeyUp = (bool) bin.Deserialize(stream);
            SoundIndex = (int) bin.Deserialize(stream);
            Timbre = (int[]) bin.Deserialize(stream);
            obbligato_number = (int) bin.Deserialize(stream);
            MainVolume = (int) bin.Deserialize(stream);
            SecondVolume = (int) bin.Deserialize(stream);
            stream.Close();
        }

        public static void Save()
        {
            // FileMode.Create overwrites any earlier file. No binder is set because a binder only
            // affects reading.
            stream = File.Open(OS.SystemRoot + SysDataPath, FileMode.Create);
            bin = new BinaryFormatter();
            bin.Serialize(stream, StopAfterKeyUp);
            bin.Serialize(stream, SoundIndex);
            bin.Serialize(stream, Timbre);
            bin.Serialize(stream, obbligato_number);
            bin.Serialize(stream, MainVolume);
            bin.Serialize(stream, SecondVolume);
            stream.Close();
        }

        /// <summary>
        /// Any type name other than System.Boolean, System.Int32 or System.Int32[] throws
        /// SerializationException, so a file holding other objects fails to load instead of
        /// creating them.
        /// </summary>
        private sealed class PrimitiveBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == "System.Boolean" || typeName == "System.Int32" || typeName == "System.Int32[]")
                {
                    return Type.GetType(typeName);
                }
                throw new SerializationException("Unexpected type in settings file: " + typeName);
            }
        }
    }
}
