/*
 * Holds the intro settings (file name pattern, duration and frame count), a pause, and a list of
 * loop sequences.
 */
using System.Collections.Generic;

namespace JalnoTec.Core.Models
{
    public class AnimationModel
    {
        public string FileNamePatternIntro { get; set; }
        public double IntroDuration { get; set; }
        public int IntroFrames { get; set; }
        public int PauseDuration { get; set; }
        public List<AnimationSequenceModel> LoopArray { get; set; }
    }
}
