/*
 * Declares a logger with a parameterless Init and an Append that takes text.
 */
namespace UltimateTopographyEditTool.Entities.LoggerNS
{
    interface ILogger
    {
        void Init();
        void Append(string text);
    }
}
