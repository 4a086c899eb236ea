/// <summary>
/// The player's movement modes. Cube is the gravity mode under its other name.
/// </summary>
public enum GamePattern
{
	SimulateGravity,
	Cube = SimulateGravity,
	UFO,
	Bird,
	Arrow
}

public enum GameState
{
	Normal,
	Pause,
	Fail,
	Success
}

public enum GameLevelType
{
	E_High,
	E_Low
}
