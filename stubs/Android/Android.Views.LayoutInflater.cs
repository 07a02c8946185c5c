// Stand-in for the Android platform: android.view.LayoutInflater, building views from the app's
// layout XML by tag name, each through its (Context) constructor.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Host;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(XDocument.Load(AppResources.File(resource)).Root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        /// <summary>
        /// Only id, visibility and text are read here, and tags such as merge or include throw;
        /// Android also applies sizes, margins and other attributes, and it handles those tags.
        /// </summary>
        View Create(XElement element)
        {
            var tag = element.Name.LocalName;
            var names = tag.Contains('.') ? new[] { tag } : new[] { "Android.Widget." + tag, "Android.Webkit." + tag, "Android.Views." + tag };
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => names.Select(n => a.GetType(n, false, true)))
                .FirstOrDefault(t => t != null) ?? throw new InvalidOperationException("Binary XML: error inflating class " + tag);
            var view = (View)Activator.CreateInstance(type, Context);
            var id = (string)element.Attribute(AppResources.AndroidNs + "id");
            if (id != null)
            {
                view.Id = AppResources.IdOf("id", id.Substring(id.IndexOf('/') + 1));
            }
            var visibility = (string)element.Attribute(AppResources.AndroidNs + "visibility");
            if (visibility != null)
            {
                view.Visibility = Enum.Parse<ViewStates>(visibility, true);
            }
            var text = (string)element.Attribute(AppResources.AndroidNs + "text");
            if (text != null && view is TextView textView)
            {
                textView.Text = text.StartsWith("@string/") ? Context.Resources.GetString(AppResources.IdOf("string", text.Substring(8))) : text;
            }
            foreach (var child in element.Elements())
            {
                ((ViewGroup)view).AddView(Create(child));
            }
            return view;
        }
    }
}
