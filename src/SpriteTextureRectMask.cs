/*
 * Each LateUpdate, in edit mode as well, converts the local rects textureSize and maskSize into
 * world-space values and pushes them to every material in maskMaterials as _ClipRect and
 * _ClipRect2. It also sets _MaskTex when a mask texture is assigned. Both values are recomputed
 * every frame from the transform's position, rotation and lossyScale, so moving or scaling the
 * object moves the clip area with it. OnDrawGizmos draws maskSize in the same local space.
 */
using UnityEngine;
/// <summary>
/// Rect mask.功能：
/// 1.矩形选框。
/// 2.矩形纹理切图。
/// </summary>
[ExecuteInEditMode]
public class SpriteTextureRectMask : MonoBehaviour {

    /// <summary> 需要遮罩的材质 </summary>
    public Material[] maskMaterials;

    /// <summary> 矩形的选框 </summary>
    public Rect maskSize = new Rect(0, 0, 1, 1);
    /// <summary> true时为切图模式 </summary>
    public bool isTextureMask;
    /// <summary> 切图范围 </summary>
    public Rect textureSize = new Rect(0, 0, 1, 1);
    /// <summary> 切图材质纹理 </summary>
    public Texture2D maskTexture;

	/// <summary>
	/// World-space clip values; the layout of m_TextureRect depends on isTextureMask, see Clip.
	/// </summary>
	Vector4 m_TextureRect;
	Vector4 m_rect;
	void Start () {
        Clip();
	}
    void LateUpdate()
    {
        Clip();
    }
    void Clip()
    {
        // Nothing is set when maskMaterials is null; null entries are skipped below.
        if (maskMaterials != null)
        {
			if (isTextureMask)
			{
				// Texture mode stores origin plus size, scaled and offset but not rotated:
				// textureSize (0,0,1,1) at position (3,4) with scale 2 gives (3,4,2,2).
				m_TextureRect.x = textureSize.x * transform.lossyScale.x +transform.position.x;
				m_TextureRect.y = textureSize.y * transform.lossyScale.y + transform.position.y;
				m_TextureRect.z = textureSize.width * transform.lossyScale.x;
				m_TextureRect.w = textureSize.height * transform.lossyScale.y;
			}
			else
			{
				// Otherwise both corners go through the full TRS matrix, so z and w hold the far
				// corner: the same example gives (3,4,5,6).
				Vector3 pos= new Vector3(transform.position.x, transform.position.y, transform.position.z);
				Matrix4x4 m= Matrix4x4.TRS(pos, transform.rotation, transform.lossyScale);
				pos= new Vector3(textureSize.x, textureSize.y, 0f);
				pos= m.MultiplyPoint3x4(pos);
				m_TextureRect.x = pos.x;
				m_TextureRect.y = pos.y;
				pos= new Vector3(textureSize.x + textureSize.width, textureSize.y + textureSize.height, 0f);
				pos= m.MultiplyPoint3x4(pos);
				m_TextureRect.z = pos.x;
				m_TextureRect.w = pos.y;
			}

            Vector3 pos2 = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            Matrix4x4 m2 = Matrix4x4.TRS(pos2, transform.rotation, transform.lossyScale);
            // maskSize always uses the corner form; under rotation these are the two transformed
            // corners, not an axis-aligned bound.
            pos2 = new Vector3(maskSize.x, maskSize.y, 0f);
            pos2 = m2.MultiplyPoint3x4(pos2);
            m_rect.x = pos2.x;
            m_rect.y = pos2.y;
            pos2 = new Vector3(maskSize.x + maskSize.width, maskSize.y + maskSize.height, 0f);
            pos2 = m2.MultiplyPoint3x4(pos2);
            m_rect.z = pos2.x;
            m_rect.w = pos2.y;

            for (int i = 0; i < maskMaterials.Length; i++)
            {
                if (maskMaterials[i])
                {
                    maskMaterials[i].SetVector("_ClipRect", m_TextureRect);
                    maskMaterials[i].SetVector("_ClipRect2", m_rect);
                    // When maskTexture is null the materials keep whatever _MaskTex they already
                    // had.
                    if (maskTexture != null)
                    {
                            maskMaterials[i].SetTexture("_MaskTex", maskTexture);
                    }
                }
            }
        }
    }
    void OnDrawGizmos()
    {
        Rect s = maskSize;
        Gizmos.color = Color.red;
        Matrix4x4 m = Matrix4x4.TRS(new Vector3(transform.position.x, transform.position.y, transform.position.z), transform.rotation, transform.lossyScale);
        Matrix4x4 oldM = Gizmos.matrix;
        // Combines with the current gizmo matrix and restores it afterwards, so the red box is
        // centred on maskSize in the object's local space.
        Gizmos.matrix *= m;
        Gizmos.DrawWireCube(new Vector3(s.x, s.y, 0f) + new Vector3(s.width * 0.5f, s.height * 0.5f, 0f), new Vector3(s.width, s.height, 0.1f));
        Gizmos.matrix = oldM;
    }
}
