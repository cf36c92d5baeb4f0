using System;
using System.Media;

namespace ElizaMobile
{
    /// <summary>
    /// Plays one .wav file, given by its full path.
    /// </summary>
    class Sound
    {
        protected string fileName;

        public Sound(string fileName)
        {
            this.fileName = fileName;
        }

        public void Play()
        {
            SoundPlayer player = new SoundPlayer(fileName);
            player.Play();
        }
    }
}
