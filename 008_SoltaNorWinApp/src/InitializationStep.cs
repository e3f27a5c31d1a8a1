namespace SoltaNor.WinApp
{
    /// <summary>
    /// Beschreibt einen Initalisierungsschritt für den Form-Loader.
    /// </summary>
    delegate void InitializationStep();
}
