/// <summary>
/// Speed of a moving object and its range, read by AudioPitchByVelocity.
/// </summary>
public interface VelocityInfo
{
    float GetVelocity();
    float GetMaxVelocity();
    float GetMinVelocity();
}
