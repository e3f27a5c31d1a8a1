using SoltaNor.Persistence;

namespace SoltaNor.Ext.Cockpit {
    /// <summary>
    /// Reads a cockpit property from storage, giving <paramref name="def"/> when it is missing.
    /// </summary>
    public delegate T CockpitPropertyReader<T>(IPropertyReader pr, string name, T def);

    /// <summary>
    /// Writes a cockpit property to storage.
    /// </summary>
    public delegate void CockpitPropertyWriter<T>(IPropertyWriter pw, string name, T value);

    /// <summary>
    /// The read and write methods the cockpit properties are stored with.
    /// </summary>
    public static class CockpitPersistence {
        public static string ReadString(IPropertyReader pr, string name, string def) {
            return pr.ReadPropertyAsString(name, def);
        }

        public static void WriteString(IPropertyWriter pw, string name, string value) {
            pw.WriteProperty(name, value);
        }

        public static bool ReadBoolean(IPropertyReader pr, string name, bool def) {
            return pr.ReadPropertyAsBoolean(name, def);
        }

        public static void WriteBoolean(IPropertyWriter pw, string name, bool value) {
            pw.WriteProperty(name, value);
        }

        public static int ReadInt32(IPropertyReader pr, string name, int def) {
            return pr.ReadPropertyAsInt32(name, def);
        }

        public static void WriteInt32(IPropertyWriter pw, string name, int value) {
            pw.WriteProperty(name, value);
        }

        public static double ReadDouble(IPropertyReader pr, string name, double def) {
            return pr.ReadPropertyAsDouble(name, def);
        }

        public static void WriteDouble(IPropertyWriter pw, string name, double value) {
            pw.WriteProperty(name, value);
        }

        public static byte ReadByte(IPropertyReader pr, string name, byte def) {
            return pr.ReadPropertyAsByte(name, def);
        }

        public static void WriteByte(IPropertyWriter pw, string name, byte value) {
            pw.WriteProperty(name, value);
        }

        public static T ReadEnum<T>(IPropertyReader pr, string name, T def) {
            return pr.ReadPropertyAsEnum<T>(name, def);
        }

        public static void WriteEnum<T>(IPropertyWriter pw, string name, T value) {
            pw.WritePropertyEnum(name, value);
        }
    }
}
