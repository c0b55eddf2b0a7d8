/// <summary>
/// FadeIn------> FadeWaiting------> FadeOut
/// </summary>
public enum FadeStatus
{
	FadeIn,
	FadeWaiting,
	FadeOut,
	/// <summary>
	/// None lies outside the FadeIn, FadeWaiting, FadeOut sequence shown above.
	/// </summary>
	None,
}
