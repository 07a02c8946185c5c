namespace JalnoTec.Core.Models
{
    /// <summary>
    /// Menu entry pairing a name with an image.
    /// </summary>
    public class MenuItem
    {
        private string name;
        /// <summary>
        /// Integer image id, not a path.
        /// </summary>
        private int image;

        /// <summary>
        /// Creates a new instance of the MenuItem class
        /// </summary>
        /// <param name="name">The name of the item</param>
        /// <param name="image">The image of the item</param>
        public MenuItem(string name, int image)
        {
            this.name = name;
            this.image = image;
        }

        /// <summary>
        /// Gets the name of the item
        /// </summary>
        public string GetName
        {
            get { return name; }
        }

        /// <summary>
        /// Sets the name of the item
        /// </summary>
        /// <param name="name">The name of the item</param>
        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// A property named like a method; SetImage writes it.
        /// </summary>
        public int GetImage
        {
            get { return image; }
        }

        public void SetImage(int img)
        {
            this.image = img;
        }

    }
}
