namespace SWFTools
{
    /// <summary>
    /// A character with a display list of its own, such as a sprite or a button.
    /// </summary>
    public interface IDisplayList
    {
        DisplayList DisplayList { get; set; }
    }
}
