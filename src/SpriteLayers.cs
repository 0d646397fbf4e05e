/*
 * Groups renderers by visual layer so that each layer can be tinted separately.
 */
using UnityEngine;

[System.Serializable]
public struct SpriteLayers
{
	public SpriteRenderer[] m_baseSprites;
	public SpriteRenderer[] m_fillSprites;
	public SpriteRenderer[] m_topSprites;
	public SpriteRenderer[] m_indicatorSprites;
	public TextMesh[] m_textMeshes;

	public void SetText(string text)
	{
		// Null or destroyed text meshes are skipped.
		foreach (TextMesh tm in m_textMeshes)
			if (tm)
				tm.text = text;
	}
}
