/*
 * Loads sprite atlases from Resources and caches each atlas and each sprite requested from it in a
 * static dictionary. Later lookups of the same name skip the atlas query.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.U2D;

public class UGUIAtlas {
	private static Dictionary<AtlasType,SpriteAtlasInfo> atlas = new Dictionary<AtlasType, SpriteAtlasInfo>();

	/// <summary>
	/// Uses the game atlas.
	/// </summary>
	static public Sprite GetSprite (string name) {
		return GetSprite(AtlasType.game, name);
	}
	static public Sprite GetSprite(AtlasType type, string name) {
		SpriteAtlasInfo spriteAtlas;
		if (atlas.ContainsKey(type)) {
			spriteAtlas = atlas[type];
		} else {
			spriteAtlas = new SpriteAtlasInfo();
			atlas[type] = spriteAtlas;
			// The resource path is UI/ plus the enum name, so AtlasType.game loads UI/game.
			spriteAtlas.spriteAtlas = Resources.Load("UI/" + type.ToString (), typeof(SpriteAtlas)) as SpriteAtlas;
			spriteAtlas.sprites = new Dictionary<string, Sprite> ();
		}
		if (!spriteAtlas.sprites.ContainsKey(name)) {
			// The result is stored even when the atlas returns null, so a missing name is not
			// queried again.
			spriteAtlas.sprites[name] = spriteAtlas.spriteAtlas.GetSprite (name);
		}
		return spriteAtlas.sprites [name];
	}

	public class SpriteAtlasInfo {
		public SpriteAtlas spriteAtlas;
		public Dictionary<string, Sprite> sprites;
	}
	public enum AtlasType{
		game
	}
}
