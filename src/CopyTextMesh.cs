/*
 * Copies the text of the source object's TextMesh into this object's TextMesh every frame; nothing
 * is copied if either is missing.
 */
using UnityEngine;

public class CopyTextMesh : MonoBehaviour
{
    public GameObject source;

    TextMesh mSourceTextMesh;
    TextMesh mDestTextMesh;

	void Start () {
        if(source)
        {
            mSourceTextMesh = source.GetComponent<TextMesh>();
        }

        mDestTextMesh = GetComponent<TextMesh>();
	}
	
	void Update () {
	    if(mSourceTextMesh && mDestTextMesh)
        {
            mDestTextMesh.text = mSourceTextMesh.text;
        }
	}
}
