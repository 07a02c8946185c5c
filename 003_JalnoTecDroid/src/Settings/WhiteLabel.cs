/*
 * Maps a white-label key string to four colours and a logo name prefix. A WhiteLabel is built
 * around a MainActivity, and RetrieveWhiteLabelProperty uses that activity to read Android colour
 * resources through ContextCompat.GetColor, or in a few branches parses a fixed hex string. It
 * stores the results in four public Color properties, next to BrandName and LogoNamePrefix. Each
 * recognised key has its own switch branch. Any other key, null included, falls to a default
 * branch that uses the medicineAssist and colorSplashScreen resources and clears the prefix. The
 * properties hold whatever the last call set, so callers must run the method before reading them.
 */
using Android.Graphics;
using JalnoTec.Core.Services;
using AndroidX.Core.Content.Resources;
using Android.Content;
using JalnoTec.Droid.Utils;

namespace JalnoTec.Droid.Settings
{
    public class WhiteLabel
    {

        /// <summary>
        /// Context for every colour lookup in RetrieveWhiteLabelProperty, so each resource id
        /// resolves against this activity's resources. It is set only by the one-argument
        /// constructor and is never reassigned afterwards.
        /// </summary>
        MainActivity mainActivity;

        /// <summary>
        /// A darkened form of the brand colour for most keys. The "peak" and "soltario" keys
        /// instead use a dedicated _statusbar resource without darkening.
        /// </summary>
        public Color StatusBarColor { get; set; }
        /// <summary>
        /// Holds the brand colour as stored, with no darkening, in every named branch. It reads the
        /// same resource id that StatusBarColor darkens, such as alliance or callerexcolor. The
        /// exceptions are "peak" and "soltario", which read their _statusbar resource, and the
        /// default branch, which uses colorSplashScreen.
        /// </summary>
        public Color TaskColor { get; set; }
        /// <summary>
        /// Copied as-is from the brandAppName argument before the switch runs. It does not depend
        /// on whether the key matched, and it is the only property the key does not affect.
        /// </summary>
        public string BrandName { get; set; }
        /// <summary>
        /// The key followed by an underscore, so "alliance" gives "alliance_". The default branch
        /// overwrites it with an empty string, so an unmatched key gives "" rather than that key
        /// plus "_".
        /// </summary>
        public string LogoNamePrefix { get; set; }
        /// <summary>
        /// Comes from one of four kinds of source, depending on the branch. It can be the brand
        /// resource itself, a dedicated background resource (for example ixroriabg,
        /// ramsaybackground or zalsanixbackground), the shared colorSplashScreen resource, or a hex
        /// literal parsed with Color.ParseColor.
        /// </summary>
        public Color BackgroundColorSplashScreen { get; set; }
        /// <summary>
        /// Set to colorSplashScreen in most branches. It takes the brand resource where the
        /// background is colorSplashScreen (alliance, calvavo, callerex, gallenia), and also in
        /// melvenor, friendly and ixroria. It uses a third resource in two branches: dranevioyellow
        /// for dranevio and oblaniagreen for oblania.
        /// </summary>
        public Color vTxtLoadingColor { get; set; }

        /// <summary>
        /// Leaves mainActivity unset. An instance built this way has no context for the colour
        /// lookups, so RetrieveWhiteLabelProperty needs an instance from the MainActivity
        /// constructor.
        /// </summary>
        public WhiteLabel() { }
        /// <summary>
        /// Keeps the activity that later supplies every colour through ContextCompat.GetColor. Use
        /// this constructor before calling RetrieveWhiteLabelProperty.
        /// </summary>
        public WhiteLabel(MainActivity _mainActivity)
        {
            mainActivity = _mainActivity;
        }

        /// <summary>
        /// Picks a branch by whiteLabelName and fills the four Color properties from it. Every
        /// branch, default included, assigns all four, so a second call fully replaces the first
        /// call's colours. A new case must also assign all four, or the colours from an earlier
        /// call or the unset defaults stay in place. For example, "united" gives StatusBarColor =
        /// Darken(united, 12), TaskColor = united, BackgroundColorSplashScreen = united and
        /// vTxtLoadingColor = colorSplashScreen.
        /// </summary>
        public void RetrieveWhiteLabelProperty(string whiteLabelName, string brandAppName)
        {
            // Assigned before the switch, so it is set the same way whether or not the key matches
            // a case.
            BrandName = brandAppName;
            // Built before the switch so that every matching case can keep it. Only the default
            // branch replaces it. A null key still concatenates here, to "_", and then reaches
            // default, which clears it.
            LogoNamePrefix = whiteLabelName + "_";
            // A C# string switch compares ordinally and is case-sensitive, so "Alliance" or "
            // alliance" lands in default. A null whiteLabelName also goes to default, because no
            // case matches null.
            switch (whiteLabelName)
            {
                // Background is the shared colorSplashScreen and vTxtLoadingColor is the brand
                // resource. calvavo, callerex and gallenia follow the same arrangement.
                case "alliance":
                    // Shape shared by every named branch except peak and soltario. GetColor
                    // returns the resource's ARGB int, ColorUtil.Darken is applied to it with the
                    // fixed argument 12, and the int is wrapped in a Color. TaskColor on the next
                    // line reads the same id without Darken.
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.alliance), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.alliance));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.alliance));
                    break;
                // Background reuses the brand resource and vTxtLoadingColor takes
                // colorSplashScreen, the reverse of the alliance arrangement. alnonix, fendalor,
                // united, selralix, wizard, galremex, guardian, dalrabex, eltetec, ufs, solnovex
                // and zentemex have the same shape.
                case "blooms":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.blooms), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.blooms));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.blooms));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "melvenor":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.melvenor), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.melvenor));
                    // Background comes from a hex literal parsed on each call, not from a colour
                    // resource. It therefore does not change with resource qualifiers the way the
                    // GetColor values can.
                    this.BackgroundColorSplashScreen = Color.ParseColor("#253b91");
                    // Unlike the other literal-background branches (evvodex, welvavio, quality),
                    // melvenor keeps vTxtLoadingColor on the brand resource rather than
                    // colorSplashScreen.
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.melvenor));
                    break;
                case "alnonix":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.alnonix), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.alnonix));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.alnonix));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "evvodex":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.evvodex), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.evvodex));
                    // A fixed literal background like the "melvenor" branch. It must stay a form
                    // that Color.ParseColor accepts, or this branch throws at runtime.
                    this.BackgroundColorSplashScreen = Color.ParseColor("#0092CF");
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "fendalor":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.fendalor), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.fendalor));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.fendalor));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "welvavio":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.welvavio), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.welvavio));
                    // Another literal background, parsed by Color.ParseColor each time this branch
                    // runs. vTxtLoadingColor on the next line uses colorSplashScreen.
                    this.BackgroundColorSplashScreen = Color.ParseColor("#863786");
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "quality":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.quality), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.quality));
                    // Literal background again, with the same colorSplashScreen vTxtLoadingColor
                    // as evvodex and welvavio.
                    this.BackgroundColorSplashScreen = Color.ParseColor("#009bdb");
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                // Background uses the dedicated friendlychamistbg resource, while vTxtLoadingColor
                // stays on the brand resource. ixroria has the same arrangement with ixroriabg.
                case "friendly":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.friendly), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.friendly));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.friendlychamistbg));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.friendly));
                    break;
                case "united":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.united), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.united));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.united));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "calvavo":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.calvavo), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.calvavo));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.calvavo));
                    break;
                case "selralix":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.selralix), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.selralix));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.selralix));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                // Brand resource for status bar, task and vTxtLoadingColor, with a separate
                // ixroriabg resource only for the background.
                case "ixroria":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ixroria), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ixroria));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ixroriabg));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ixroria));
                    break;
                // Reads three different resources: dranevio for status bar and task, draneviobg
                // for the background, and dranevioyellow for vTxtLoadingColor.
                case "dranevio":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.dranevio), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.dranevio));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.draneviobg));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.dranevioyellow));
                    break;
                case "callerex":
                    // The resource id is callerexcolor, not the key name. A new brand's case does
                    // not have to share its resource name with the key.
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.callerexcolor), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.callerexcolor));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.callerexcolor));
                    break;
                case "wizard":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.wizard), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.wizard));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.wizard));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                // Background reads ramsaybackground, a resource whose name does not come from the
                // key. It must be renamed alongside that resource, not alongside the key.
                case "welviza":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.welviza), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.welviza));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ramsaybackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                // Same shape as blooms for the first three colours, but vTxtLoadingColor reads
                // oblaniagreen instead of colorSplashScreen.
                case "oblania":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.oblania), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.oblania));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.oblania));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.oblaniagreen));
                    break;
                case "zentemex":
                    // The resource id is zentemexcolor, not the key. Its background also takes the
                    // brand colour, so the loading text uses colorSplashScreen.
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zentemexcolor), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zentemexcolor));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zentemexcolor));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "galremex":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.galremex), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.galremex));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.galremex));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "guardian":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.guardian), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.guardian));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.guardian));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "gallenia":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.gallenia), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.gallenia));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.gallenia));
                    break;
                case "dalrabex":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.dalrabex), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.dalrabex));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.dalrabex));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "eltetec":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.eltetec), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.eltetec));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.eltetec));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "ufs":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ufs), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ufs));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ufs));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                // StatusBarColor, TaskColor and BackgroundColorSplashScreen all read
                // peak_statusbar with no Darken call, so all three hold the same value after this
                // branch.
                case "peak":
                    this.StatusBarColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.peak_statusbar));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.peak_statusbar));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.peak_statusbar));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "solnovex":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.solnovex), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.solnovex));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.solnovex));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                // Same arrangement as peak: three properties share soltario_statusbar undarkened,
                // and only vTxtLoadingColor differs.
                case "soltario":
                    this.StatusBarColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.soltario_statusbar));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.soltario_statusbar));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.soltario_statusbar));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                // Starts the run of branches that read a dedicated key-plus-"background" resource
                // for the background and colorSplashScreen for vTxtLoadingColor. The 14 branches
                // from here to zalsanix all follow it.
                case "zentevex":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zentevex), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zentevex));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zentevexbackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                // Background from lifebackground, vTxtLoadingColor from colorSplashScreen, and
                // status bar and task from life, as in the other dedicated-background branches.
                case "life":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.life), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.life));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.lifebackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "solnotra":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.solnotra), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.solnotra));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.solnotrabackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "alive":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.alive), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.alive));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.alivebackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "selredor":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.selredor), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.selredor));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.selredorbackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "star":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.star), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.star));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.starbackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "ixdanor":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ixdanor), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ixdanor));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.ixdanorbackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "zenvino":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zenvino), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zenvino));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zenvinobackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "national":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.national), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.national));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.nationalbackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "advantage":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.advantage), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.advantage));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.advantagebackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "seldeto":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.seldeto), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.seldeto));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.seldetobackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "vitality":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.vitality), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.vitality));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.vitalitybackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "quavono":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.quavono), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.quavono));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.quavonobackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                case "zalsanix":
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zalsanix), 12));
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zalsanix));
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.zalsanixbackground));
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
                // Reached by any key not listed above, including null, empty and differently cased
                // strings. It is the only branch that changes LogoNamePrefix, and it reads no
                // key-specific resource.
                default:
                    // Darkens medicineAssist the same way named branches darken their brand
                    // colour. The result is a darker shade of the background set a few lines
                    // below.
                    this.StatusBarColor = new Color(ColorUtil.Darken(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.medicineAssist), 12));
                    // Unlike every named branch, TaskColor here is colorSplashScreen, not the
                    // resource used for the status bar. In this branch it equals vTxtLoadingColor.
                    this.TaskColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    // Clears the "key_" value set before the switch, so an unknown key never
                    // produces a prefix built from that key.
                    this.LogoNamePrefix = "";
                    // Background takes medicineAssist without darkening. This mirrors the named
                    // branches where the background reuses the brand colour.
                    this.BackgroundColorSplashScreen = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.medicineAssist));
                    // vTxtLoadingColor reads colorSplashScreen, the same resource TaskColor reads
                    // in this branch, so the two hold the same value.
                    this.vTxtLoadingColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(mainActivity, Resource.Color.colorSplashScreen));
                    break;
            }
        }
    }
}
