//0 is the middle level, so an unset preference gives the default view distance
public enum GraphicsQuality
{
    Medium = 0,
    Low,
    High
}
