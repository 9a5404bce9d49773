using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runtime sprite atlas of the in-game HUD: the sprites of each group's renderers are packed into
/// one texture at runtime and the renderers are switched to sprites on that texture, so a group
/// draws with one texture.
/// </summary>
public class AutoAtlasManager : MonoBehaviour
{
	[System.Serializable]
	public class AtlasGroup
	{
		public Transform[] roots;       // the sprite renderers below these belong to the group
		public int maxAtlasSize = 1024;
		public int padding = 2;

		[System.NonSerialized]
		public List<SpriteRenderer> renderers = new List<SpriteRenderer>();
		[System.NonSerialized]
		public Texture2D atlas;
	}

	public AtlasGroup[] atlasGroups = new AtlasGroup[0];

	// collect the group renderers again (the face and boss icons change per level)
	public void updateAll()
	{
		for (int g = 0; g < atlasGroups.Length; g++)
		{
			AtlasGroup group = atlasGroups[g];
			group.renderers.Clear();
			if (group.roots == null)
				continue;
			for (int r = 0; r < group.roots.Length; r++)
			{
				if (group.roots[r] == null)
					continue;
				SpriteRenderer[] found = group.roots[r].GetComponentsInChildren<SpriteRenderer>(true);
				for (int i = 0; i < found.Length; i++)
				{
					if (found[i].sprite != null && !group.renderers.Contains(found[i]))
						group.renderers.Add(found[i]);
				}
			}
		}
	}

	public void generateAtlas(AtlasGroup group)
	{
		List<Texture2D> textures = new List<Texture2D>();
		for (int i = 0; i < group.renderers.Count; i++)
		{
			Texture2D tex = group.renderers[i].sprite.texture;
			if (tex != null && tex != group.atlas && !textures.Contains(tex))
				textures.Add(tex);
		}
		if (textures.Count < 2)
			return;

		Texture2D atlas = new Texture2D(group.maxAtlasSize, group.maxAtlasSize);
		Rect[] uvRects = atlas.PackTextures(textures.ToArray(), group.padding, group.maxAtlasSize);
		if (uvRects == null || uvRects.Length != textures.Count)
			return;

		for (int i = 0; i < group.renderers.Count; i++)
		{
			SpriteRenderer sr = group.renderers[i];
			Sprite old = sr.sprite;
			int index = textures.IndexOf(old.texture);
			if (index < 0 || old.rect.width <= 0f || old.rect.height <= 0f || old.texture.width <= 0 || old.texture.height <= 0)
				continue;

			// the sprite's rectangle inside its texture, moved to where that texture went in the atlas
			Rect uv = uvRects[index];
			float scaleX = uv.width * atlas.width / old.texture.width;
			float scaleY = uv.height * atlas.height / old.texture.height;
			Rect rect = new Rect(uv.x * atlas.width + old.textureRect.x * scaleX,
				uv.y * atlas.height + old.textureRect.y * scaleY,
				old.textureRect.width * scaleX,
				old.textureRect.height * scaleY);
			Vector2 pivot = new Vector2(old.pivot.x / old.rect.width, old.pivot.y / old.rect.height);
			sr.sprite = Sprite.Create(atlas, rect, pivot, old.pixelsPerUnit * scaleX);
		}
		group.atlas = atlas;
	}
}
