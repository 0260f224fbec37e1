using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the mission's event messages ("EMITTER DESTROYED" and so on), newest last, with where and
/// on which tick they happened. Only the last MAX_EVENTS are kept.
/// </summary>
public class GameEventManager : MonoBehaviour {
	public static GameEventManager instance;

	public enum EVENT_TYPE { GOOD, BAD, NEUTRAL }

	public class GameEvent {
		public EVENT_TYPE type;
		public string text;
		/// <summary>World position.</summary>
		public Vector3 position;
		public int tick;
	}

	public int MAX_EVENTS = 50;
	public List<GameEvent> events = new List<GameEvent>();

	void Awake() {
		instance = this;
	}

	public void AddEventAtPixel(EVENT_TYPE type, string text, Vector3 position) {
		GameEvent e = new GameEvent();
		e.type = type;
		e.text = text;
		e.position = position;
		e.tick = GameSpace.instance != null ? GameSpace.instance.tickCount : 0;
		events.Add(e);
		if (events.Count > MAX_EVENTS) {
			events.RemoveAt(0);
		}
	}

	public void AddEventAtCell(EVENT_TYPE type, string text, int cellX, int cellY) {
		AddEventAtPixel(type, text, new Vector3(cellX * GameSpace.GRID_SIZE, cellY * GameSpace.GRID_SIZE, 0));
	}
}
