/*
 * Static factory methods that fill new animation models from their arguments and hand them back. A
 * duration of -1 means "keep whatever value the new model already holds", so callers can skip
 * setting a duration. SetAnimationSequence leaves SequenceType as the plain model holds it. The
 * Loop and Action variants first get a model with SequenceType preset from the two Create methods,
 * then copy the same fields.
 */
using JalnoTec.Core.Models;


namespace JalnoTec.Core.Services
{
    public class AnimationService
    {
        public static AnimationModel SetAnimation(string fileNamePatternIntro, int introFrames, double introDuration, int pauseDuration)
        {
            AnimationModel animationInstance = new AnimationModel();

            animationInstance.FileNamePatternIntro = fileNamePatternIntro;
            // -1 is the sentinel for "don't overwrite", so IntroDuration keeps the value the new
            // AnimationModel starts with; any other value, including 0, is stored.
            if (introDuration != -1)
            {
                animationInstance.IntroDuration = introDuration;
            }
            animationInstance.IntroFrames = introFrames;
            // Unlike the sequence methods, the pause here is an int.
            animationInstance.PauseDuration = pauseDuration;

            return animationInstance;

        }

        /// <summary>
        /// SequenceType is not touched here, so it stays at the value a plain
        /// AnimationSequenceModel starts with.
        /// </summary>
        public static AnimationSequenceModel SetAnimationSequence(string fileNamePattern, int frames, double duration, double pauseDuration, int repeat)
        {

            AnimationSequenceModel animationInstance = new AnimationSequenceModel();
            animationInstance.FileNamePattern = fileNamePattern;
            animationInstance.Frames = frames;
            if (duration != -1)
            {
                animationInstance.Duration = duration;
            }

            animationInstance.PauseDuration = pauseDuration;
            animationInstance.Repeat = repeat;

            return animationInstance;

        }

        public static AnimationSequenceModel SetAnimationSequenceLoop(string fileNamePattern, int frames, double duration, double pauseDuration, int repeat)
        {

            // Starting from the Loop factory means SequenceType is already Loop before the
            // caller's values are copied in.
            AnimationSequenceModel animationInstance = CreateLoopAnimationSequenceInstance();

            animationInstance.FileNamePattern = fileNamePattern;
            animationInstance.Frames = frames;
            if (duration != -1)
            {
                animationInstance.Duration = duration;
            }

            animationInstance.PauseDuration = pauseDuration;
            animationInstance.Repeat = repeat;

            return animationInstance;

        }

        public static AnimationSequenceModel SetAnimationSequenceAction(string fileNamePattern, int frames, double duration, double pauseDuration, int repeat)
        {

            // Same steps as the Loop variant, but the starting instance has SequenceType set to
            // Action.
            AnimationSequenceModel animationInstance = CreateActionAnimationSequenceInstance();

            animationInstance.FileNamePattern = fileNamePattern;
            animationInstance.Frames = frames;
            if (duration != -1)
            {
                animationInstance.Duration = duration;
            }

            animationInstance.PauseDuration = pauseDuration;
            animationInstance.Repeat = repeat;

            return animationInstance;
        }

        public static AnimationSequenceModel CreateLoopAnimationSequenceInstance()
        {
            return new AnimationSequenceModel
            {
                SequenceType = Enums.SequenceType.Loop
            };
        }

        public static AnimationSequenceModel CreateActionAnimationSequenceInstance()
        {
            return new AnimationSequenceModel
            {
                SequenceType = Enums.SequenceType.Action
            };
        }

    }
}
