using UnityEngine;
using System;

/// <summary>
/// The mission maker (Simulacrum) screen. It owns a ProceduralMap, rebuilds it and its preview whenever the map's
/// settings change, keeps the last settings in GameSettings.missionMakerData, and launches the map as a mission.
/// </summary>
public class MissionMakerManager : MonoBehaviour {
	// Land colours, read by ProceduralMap at (3 + 261 * (level - 1), 3) for land levels 1..5.
	public Texture2D landTextureStrip;

	// Preview icons, 11 pixels square, merged into the preview.
	public Texture2D previewEnergySourceIcon;
	public Texture2D previewEnemyEnergyMineIcon;
	public Texture2D previewAmpGemIcon;
	public Texture2D previewAmpGemFactoryIcon;
	public Texture2D previewEnergyPodIcon;
	public Texture2D previewEmitterIcon;
	public Texture2D previewPlayerEmitterIcon;
	public Texture2D previewStunnerSpawnerIcon;
	public Texture2D previewDoppelSpawnerIcon;
	public Texture2D previewShipSpawnerIcon;

	// Shows the preview when assigned.
	public UnityEngine.UI.RawImage previewImage;

	[NonSerialized]
	public ProceduralMap map;
	// The preview of the map as it is now.
	[NonSerialized]
	public Texture2D previewTexture;

	// The settings the map was last built from; null until the first build.
	private byte[] builtSettings;

	private const int ICON_SIZE = 11;

	void Awake() {
		CreatePlaceholderArt();
		map = new ProceduralMap(this);
		// The last settings come back when they can be read; otherwise the map keeps its defaults.
		if (!string.IsNullOrEmpty(GameSettings.missionMakerData)) {
			try {
				map.settings.SetEncodingData(Convert.FromBase64String(GameSettings.missionMakerData));
			} catch (FormatException) {
			}
		}
	}

	void Start() {
		RefreshIfChanged();
	}

	void Update() {
		RefreshIfChanged();
	}

	/// <summary>
	/// When the settings differ from those the map was built from, rebuilds the map, shows its new preview and
	/// keeps the settings in GameSettings.missionMakerData.
	/// </summary>
	public void RefreshIfChanged() {
		byte[] data = map.settings.GetEncodingData();
		if (((ReadOnlySpan<byte>)data).SequenceEqual(builtSettings)) {
			return;
		}
		builtSettings = data;
		map.Refresh();
		if (previewTexture != null) {
			Destroy(previewTexture);
		}
		previewTexture = map.GeneratePreviewTexture(FilterMode.Point);
		if (previewImage != null) {
			previewImage.texture = previewTexture;
		}
		GameSettings.missionMakerData = Convert.ToBase64String(data);
	}

	/// <summary>
	/// Plays the current map as a Simulacrum mission, saving the settings first.
	/// </summary>
	public void LaunchMap() {
		RefreshIfChanged();
		GameSettings.Write();
		LoadingScreen.LoadGame(map, false, GameSpace.CATEGORY.SIMULACRUM, -1);
	}

	/// <summary>
	/// Placeholder art for any texture left unassigned: a land strip with one plain colour per land level, and plain
	/// 11x11 icons of one colour each.
	/// </summary>
	private void CreatePlaceholderArt() {
		if (landTextureStrip == null) {
			Color[] levels = {
				new Color(0.20f, 0.45f, 0.20f, 1f),
				new Color(0.35f, 0.55f, 0.25f, 1f),
				new Color(0.50f, 0.45f, 0.25f, 1f),
				new Color(0.45f, 0.35f, 0.25f, 1f),
				new Color(0.55f, 0.55f, 0.55f, 1f)
			};
			int width = 3 + 261 * 4 + 1;
			int height = 8;
			Color[] pixels = new Color[width * height];
			for (int x = 0; x < width; x++) {
				Color c = levels[Mathf.Min(x / 261, 4)];
				for (int y = 0; y < height; y++) {
					pixels[x + y * width] = c;
				}
			}
			landTextureStrip = new Texture2D(width, height, TextureFormat.ARGB32, false);
			landTextureStrip.SetPixels(pixels);
			landTextureStrip.Apply(false);
		}
		previewEnergySourceIcon = IconOr(previewEnergySourceIcon, new Color(1f, 0.9f, 0.1f, 1f));
		previewEnemyEnergyMineIcon = IconOr(previewEnemyEnergyMineIcon, new Color(1f, 0.45f, 0f, 1f));
		previewAmpGemIcon = IconOr(previewAmpGemIcon, new Color(0f, 1f, 1f, 1f));
		previewAmpGemFactoryIcon = IconOr(previewAmpGemFactoryIcon, new Color(0f, 0.5f, 0.5f, 1f));
		previewEnergyPodIcon = IconOr(previewEnergyPodIcon, new Color(0f, 1f, 0f, 1f));
		previewEmitterIcon = IconOr(previewEmitterIcon, new Color(1f, 0f, 0f, 1f));
		previewPlayerEmitterIcon = IconOr(previewPlayerEmitterIcon, new Color(0.4f, 0.6f, 1f, 1f));
		previewStunnerSpawnerIcon = IconOr(previewStunnerSpawnerIcon, new Color(1f, 0f, 1f, 1f));
		previewDoppelSpawnerIcon = IconOr(previewDoppelSpawnerIcon, new Color(0.5f, 0f, 1f, 1f));
		previewShipSpawnerIcon = IconOr(previewShipSpawnerIcon, new Color(1f, 0.6f, 0.8f, 1f));
	}

	/// <summary>
	/// The assigned icon, or else a new readable 11x11 icon of one plain colour.
	/// </summary>
	private static Texture2D IconOr(Texture2D assigned, Color c) {
		if (assigned != null) {
			return assigned;
		}
		Color[] pixels = new Color[ICON_SIZE * ICON_SIZE];
		for (int i = 0; i < pixels.Length; i++) {
			pixels[i] = c;
		}
		Texture2D icon = new Texture2D(ICON_SIZE, ICON_SIZE, TextureFormat.ARGB32, false);
		icon.SetPixels(pixels);
		icon.Apply(false);
		return icon;
	}
}
