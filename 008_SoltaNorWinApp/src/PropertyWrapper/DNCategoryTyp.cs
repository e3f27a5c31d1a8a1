namespace SoltaNor.WinApp.PropertyWrapper
{
    /// <summary>
    /// Standardgruppentypen
    /// </summary>
    public enum DNCategoryTyp
    {
        /// <summary>
        /// Default
        /// </summary>
        Default = 0x00,

        /// <summary>
        /// Informationen
        /// </summary>
        Info = 0x01,

        /// <summary>
        /// Konfiguration
        /// </summary>
        Configuration = 0x02,

        /// <summary>
        /// Eingabeanschlüsse
        /// </summary>
        InPort = 0x03,

        /// <summary>
        /// Ausgabeanschlüsse
        /// </summary>
        OutPort = 0x04,

        /// <summary>
        /// Schriften
        /// </summary>
        Fonts = 0x05,

        /// <summary>
        /// Farben
        /// </summary>
        Colors = 0x06,

        /// <summary>
        /// Sonstiges
        /// </summary>
        Others = 0x07,

        /// <summary>
        /// Global
        /// </summary>
        Global = 0x08,

        /// <summary>
        /// User
        /// </summary>
        User = 0x09,
    }
}
