using System.IO;

namespace RalvaVik
{
    /// <summary>
    /// Odtwarza pliki dźwiękowe WAV.
    /// </summary>
    public class SoundPlayer
    {
        private static readonly NLog.Logger m_Log = NLog.LogManager.GetLogger("RalvaVik.SoundPlayer");

        /// <summary>
        /// Starts playing the file and returns at once. A missing file plays nothing, as the
        /// device's own sound call does.
        /// </summary>
        public static void Play(string fileName)
        {
            m_Log.Trace("Play(fileName = '{0}')", fileName);
            if (!File.Exists(fileName))
                return;
            new System.Media.SoundPlayer(fileName).Play();
        }
    }
}
