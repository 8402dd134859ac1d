/// <summary>
/// Changeable-weather model: the base controller, which TreeShadowEvent asks whether it is playing.
/// </summary>
public class ChangeableWeatherAnimatorAndClipController : ModelAnimatorAndClipController
{
}
