/*
 * Shows an asset chosen elsewhere on a set of target objects, and shows or hides a cursor object
 * for selection. Awake runs first: for Texture mode it gives each Projector target its own
 * material, and it hides the cursor. SetAsset stores the index, hides the cursor again, then
 * applies the asset in the way set by assetType. OnSelect and OnDeSelect only show and hide the
 * cursor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
public class AssetButton : MonoBehaviour {

    /// <summary>
    /// Picks which branch of SetAsset handles the incoming object, and so which cast and which
    /// components are used.
    /// </summary>
    public enum AssetType
    {
        Texture,
        Mesh,
        Sprite,
        GameObject
    }

    public AssetType assetType;
    public GameObject[] target;
    public GameObject m_oCursor;

    /// <summary>
    /// Shader property name that Texture mode sets on MeshRenderer and Projector materials;
    /// RawImage targets take the texture directly and do not use it.
    /// </summary>
    public string m_shaderParam = "_diffuse";
 
    [SerializeField]
    public string m_sAnimNormal = "Normal";
    [SerializeField]
    public string m_sAnimHighlighted = "Highlighted";
    [SerializeField]
    public string m_sAnimDisabled = "Disabled";


    /// <summary>
    /// Written only by SetAsset and read through getAssetIndex; it is 0 until the first SetAsset
    /// call.
    /// </summary>
    private int m_iAssetIndex = 0;


    /// <summary>
    /// Instance created in GameObject mode; the previous one is destroyed before a new one is made,
    /// so at most one spawned copy is kept.
    /// </summary>
    private GameObject m_oSpawned;
	void Awake () {
        if (assetType == AssetType.Texture) {
            foreach (GameObject go in this.target)
            {
                if (go.GetComponent<Projector>())
                {
                    // Swapping in a copy makes the later SetTexture calls change only this
                    // projector, not a material asset that other projectors share.
                    go.GetComponent<Projector>().material = new Material(go.GetComponent<Projector>().material);
                }
            }
        }

        if (this.m_oCursor != null)
        {
            this.m_oCursor.SetActive(false);
        }
	}

    public int getAssetIndex()
    {
        return m_iAssetIndex;
    }

    private void SetAssetForAvatar(int _iAssetIndex)
    {
        m_iAssetIndex = _iAssetIndex;
    }

    public void SetAsset(UnityEngine.Object _oAssetToShow, int _iAssetIndex)
    {
        SetAssetForAvatar(_iAssetIndex);

       if (this.m_oCursor != null)
       {
            this.m_oCursor.SetActive(false);
       }

        switch (assetType)
        {
            case AssetType.Texture:
                Texture2D tex = null;
                if (_oAssetToShow != null)
                {
                    // A direct cast, so a non-null asset that is not a Texture2D throws
                    // InvalidCastException.
                    tex = (Texture2D)_oAssetToShow;
                }
                foreach (GameObject go in target)
                {
                    if(tex != null)
                    {
                        // The first component found wins, in the order MeshRenderer, Projector,
                        // RawImage; a target with none of them is skipped.
                        if (go.GetComponent<MeshRenderer>())
                        {
                            go.GetComponent<MeshRenderer>().material.SetTexture(m_shaderParam, tex);
                        }
                        else if (go.GetComponent<Projector>())
                        {
                            go.GetComponent<Projector>().material.SetTexture(m_shaderParam, tex);
                        }
                        else if(go.GetComponent<RawImage>())
                        {
                            go.GetComponent<RawImage>().texture = tex;
                        }
                    } 
                    else
                    {
                        // A null texture clears only a MeshRenderer. A target with a Projector or
                        // RawImage and no MeshRenderer is left as it is.
                        if (go.GetComponent<MeshRenderer>())
                        {
                            go.GetComponent<MeshRenderer>().material.SetTexture(m_shaderParam, null);
                        }
                    }
                }
                break;
            case AssetType.Sprite:
                // A null asset passes the cast and hides every target; a non-Sprite object throws.
                Sprite sprite = (Sprite)_oAssetToShow;
                foreach (GameObject go in target)
                {
                    go.SetActive(sprite != null);
                    if (sprite != null)
                    {
                        if (go.GetComponent<SpriteRenderer>())
                        {
                            go.GetComponent<SpriteRenderer>().sprite = sprite;
                        }
                        else
                        {
                            // A target without a SpriteRenderer must carry an Image, since
                            // GetComponent would otherwise return null here.
                            go.GetComponent<Image>().sprite = sprite;
                        }
                    }
                }
                break;
            case AssetType.Mesh:
                // Unlike the Sprite branch, the as-cast turns a wrong asset type into null, which
                // hides the targets instead of throwing.
                Mesh tryMesh = _oAssetToShow as Mesh;
                foreach (GameObject go in target)
                {
                    go.SetActive(tryMesh != null);
                    if (tryMesh != null)
                    {
                        if(go.GetComponent<MeshFilter>() != null)
                        {
                            go.GetComponent<MeshFilter>().mesh = tryMesh;
                        } else if (go.GetComponent<SkinnedMeshRenderer>() != null)
                        {
                            // The renderer is switched on before the mesh is set, so a renderer
                            // disabled earlier shows the new mesh.
                            go.GetComponent<SkinnedMeshRenderer>().enabled = true;
                            go.GetComponent<SkinnedMeshRenderer>().sharedMesh = tryMesh;
                        }
                    }
                }
                break;

            case AssetType.GameObject:
                if (m_oSpawned != null)
                {
                    GameObject.Destroy(m_oSpawned);
                }
                // Only target[0] is used: the copy is placed at its position with no rotation and
                // parented to it.
                m_oSpawned = Instantiate(_oAssetToShow, target[0].transform.position, Quaternion.identity, target[0].transform) as GameObject;
                break;
        }
    }

    public void OnSelect()
    {
        if (this.m_oCursor != null)
        {
            this.m_oCursor.SetActive(true);
        }
    }

    public void OnDeSelect()
    {
        if(this.m_oCursor != null)
        {
            this.m_oCursor.SetActive(false);
        }
    }
}
}
