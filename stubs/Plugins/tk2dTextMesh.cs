// Stand-in for 2D Toolkit's tk2dTextMesh: keeps the text, and Commit makes it the text shown (committedText);
// the text set before the mesh starts is shown as authored. Nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";

	string m_CommittedText = "";

	// What a player reads on the mesh: the text as of the last Commit.
	public string committedText
	{
		get { return m_CommittedText; }
	}

	void Start()
	{
		Commit();
	}

	public void Commit()
	{
		m_CommittedText = text;
	}
}
