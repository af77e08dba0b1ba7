/// <summary>
/// Atlases loaded when first needed rather than with the UI scene.
/// </summary>
public enum DynamicAtlasEnum
{
    Building,
}
