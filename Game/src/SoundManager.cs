/// <summary>
/// The game's volume levels (0..1). The engine stand-in plays no sound; the levels are kept here for
/// whatever plays it.
/// </summary>
public class SoundManager {
	public static float globalVolume = 1f;
	public static float musicVolume = 1f;

	public static void SetGlobalVolume(float volume) {
		globalVolume = volume;
	}

	public static void SetMusicVolume(float volume) {
		musicVolume = volume;
	}
}
