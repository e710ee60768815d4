// Stand-in for the NGUI interface library: the widgets (sprites, labels, textures), the atlas and the root. Nothing is drawn; NGUIHost.Screen prints them.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public int depth = 0;
	public bool autoResizeBoxCollider = false;
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;

	public Color color {
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha {
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width {
		get { return mWidth; }
		set {
			mWidth = value;
			if (autoResizeBoxCollider)
				ResizeCollider();
		}
	}

	public int height {
		get { return mHeight; }
		set {
			mHeight = value;
			if (autoResizeBoxCollider)
				ResizeCollider();
		}
	}

	public Vector2 localSize {
		get { return new Vector2(mWidth, mHeight); }
	}

	/// <summary>
	/// Places the widget, centred, on the rectangle x, y, width, height of its parent's space.
	/// </summary>
	public void SetRect(float x, float y, float width, float height) {
		transform.localPosition = new Vector3(x + width / 2, y + height / 2, transform.localPosition.z);
		this.width = (int)width;
		this.height = (int)height;
	}

	/// <summary>
	/// Does nothing in this stub, unlike NGUI, whose UIWidget rounds the local position to whole
	/// pixels and resets the scale.
	/// </summary>
	public virtual void MakePixelPerfect() {
	}

	public void ResizeCollider() {
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
			box.size = new Vector3(mWidth, mHeight, 0f);
	}
}

public class UIBasicSprite : UIWidget {
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public Type type = Type.Simple;
	public Flip flip = Flip.Nothing;
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount {
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite {
	public UIAtlas atlas;
	public string spriteName;

	/// <summary>
	/// Takes the size of the sprite's data in the atlas.
	/// </summary>
	public override void MakePixelPerfect() {
		// In this stub the size is the sprite's bare width and height, whatever the type, unlike
		// NGUI, which also adds the sprite's padding.
		UISpriteData sp = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sp != null) {
			width = sp.width;
			height = sp.height;
		}
	}
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UITexture : UIWidget {
	public Texture mainTexture;
}

public class UISpriteData {
	public string name = "Sprite";
	public int x, y, width, height;
	public int borderLeft, borderRight, borderTop, borderBottom;
	public int paddingLeft, paddingRight, paddingTop, paddingBottom;

	public void SetRect(int x, int y, int width, int height) {
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}

	public void SetBorder(int left, int bottom, int right, int top) {
		borderLeft = left;
		borderBottom = bottom;
		borderRight = right;
		borderTop = top;
	}

	public void SetPadding(int left, int bottom, int right, int top) {
		paddingLeft = left;
		paddingBottom = bottom;
		paddingRight = right;
		paddingTop = top;
	}
}

public class UIAtlas : MonoBehaviour {
	public Material spriteMaterial;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name) {
		foreach (UISpriteData sp in spriteList)
			if (sp.name == name)
				return sp;
		return null;
	}
}

public class UIRoot : MonoBehaviour {
	public int manualHeight = 720;
}
