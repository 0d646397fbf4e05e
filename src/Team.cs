/*
 * Holds one team's name, player flag and a color for each sprite layer.
 */
using UnityEngine;

public class Team : MonoBehaviour
{
	public string m_teamName;
	public bool m_isPlayerTeam;
	public Color m_baseTeamColor;
	public Color m_fillTeamColor;
	public Color m_topTeamColor;
	public Color m_indicatorTeamColor;
	public Color m_textTeamColor;

	public bool IsPlayerTeam { get { return m_isPlayerTeam; } }

	/// <summary>
	/// Each layer array that is not null gets the matching team color. With no team, the base, fill
	/// and top layers become white.
	/// </summary>
	static public void SetTeamColors(SpriteLayers layers, Team team)
	{
		if (layers.m_baseSprites != null)
			SetColor (layers.m_baseSprites, team != null ? team.m_baseTeamColor : Color.white);

		if (layers.m_fillSprites != null)
			SetColor (layers.m_fillSprites, team != null ? team.m_fillTeamColor : Color.white);

		if (layers.m_topSprites != null)
			SetColor (layers.m_topSprites, team != null ? team.m_topTeamColor : Color.white);

		// Only the indicators use the semi-transparent white when there is no team. Example: the
		// result is white with alpha 0.4.
		if (layers.m_indicatorSprites != null)
    	{
            // indicators are transparent
            Color tpColor = Color.white;
            tpColor.a = 0.4f;
            SetColor(layers.m_indicatorSprites, team != null ? team.m_indicatorTeamColor : tpColor);
        }

		// Text colors stay unchanged when no team is given.
		if (layers.m_textMeshes != null && team != null)
			SetTextMeshColor (layers.m_textMeshes, team.m_textTeamColor);
	}

	static void SetColor(SpriteRenderer[] sprites, Color color)
	{
		// Null or destroyed renderers are skipped.
		foreach (SpriteRenderer sprite in sprites)
			if (sprite)
				sprite.color = color;
	}

	static void SetTextMeshColor(TextMesh[] texts, Color color)
	{
		foreach (TextMesh text in texts)
			if (text)
				text.color = color;
	}
}
