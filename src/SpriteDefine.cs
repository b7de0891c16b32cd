/*
 * Asset listing the tile, background and tool sprites for each value index.
 */
using UnityEngine;

public class SpriteDefine : ScriptableObject {

	[System.Serializable]
	public class SpriteInfo{
		public Sprite sprite;
		public Sprite bgSprite;
		public Sprite toolSprite;
		public int value;
	}

	public SpriteInfo[] spriteInfoArray;
}
