using UReact;

/// <summary>
/// The limited-offer banner on the level screen, which Level shows while the offer runs and hides
/// once the offered cube is owned.
/// </summary>
public class LimitedOffer : View
{
}
