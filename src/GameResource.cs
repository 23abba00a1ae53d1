using UnityEngine;

/// <summary>
/// One entry of Resource's cache (an icon or a prefab). life counts how many releases the entry
/// still outlives: each use adds one, each release takes one, and at zero it may be dropped.
/// Icons start at 10, prefabs at 20, so a resource used now and then stays cached.
/// </summary>
public class GameResource
{
    public Texture2D tex;
    public GameObject go;

    int life;

    public GameResource(Texture2D tex, int life)
    {
        this.tex = tex;
        this.life = life;
    }

    public GameResource(GameObject go, int life)
    {
        this.go = go;
        this.life = life;
    }

    /// <summary>
    /// use: true when the resource is taken again, false when it is released. Returns true when
    /// a release has used up its life, so the cache may drop it.
    /// </summary>
    public bool Process(bool use)
    {
        if (use)
        {
            life++;
            return false;
        }
        life--;
        return life <= 0;
    }
}
