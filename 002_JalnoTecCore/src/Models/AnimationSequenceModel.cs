/*
 * One entry of AnimationModel.LoopArray: a file name pattern, frame count, duration, pause, repeat
 * count and a SequenceType from Enums.
 */
using static JalnoTec.Core.Enums;
namespace JalnoTec.Core.Models
{
    public class AnimationSequenceModel
    {
        public string FileNamePattern { get; set; }
        public int Frames { get; set; }
        public double Duration { get; set; }
        public double PauseDuration { get; set; }
        public int Repeat { get; set; }
        public SequenceType SequenceType { get; set; }
    }
}
