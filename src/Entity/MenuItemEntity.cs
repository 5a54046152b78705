namespace Evritra.IdeaLife.Entity
{
    /// <summary>
    /// One item of the category menu.
    /// </summary>
    public class MenuItemEntity
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Link { get; set; }
    }
}
