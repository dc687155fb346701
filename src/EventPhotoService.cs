/*
 * Keeps textures registered by other code and destroys them all in one CleanTextures call, which
 * then empties the list so it can be reused.
 */
using System.Collections.Generic;
using UnityEngine;

using LordeRix;

public class EventPhotoService : Service {

    List<Texture> m_photoTextures;

	// Use this for initialization
	public override void OnCompleteInitialisation() {
        m_photoTextures = new List<Texture>();
	}

    public void RegisterTexture(Texture t)
    {
        m_photoTextures.Add(t);
    }

    public void CleanTextures()
    {
        for (int i=0; i<m_photoTextures.Count; i++)
        {
            Destroy(m_photoTextures[i]);
        }
        m_photoTextures.Clear();
    }
    
}
