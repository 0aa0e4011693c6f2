/*
 * Lets UI raycasts hit an Image only where its sprite is opaque enough. IsRaycastLocationValid
 * maps the pointer to a texel of the sprite's texture, with sliced borders handled separately,
 * reads a small block of pixels around it and accepts the hit if any of them has alpha above
 * AlphaThreshhold. A threshold of zero accepts every point, and an unreadable texture makes the
 * component destroy itself and reject the hit.
 */
namespace UnityEngine.UI.Extensions {

   [RequireComponent(typeof(Image))][RequireComponent(typeof(RectTransform))]
   [AddComponentMenu("UI/Extensions/Raycast Mask")]
   public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter {

        private Image _image;
		private Sprite _sprite;

		private Vector2 Size;
		/// <summary>
		/// A pixel must have alpha strictly greater than this value to count as a hit.
		/// </summary>
		public float AlphaThreshhold = 0.18f;

		// Use this for initialization
		void Start () {
			_image = GetComponent<Image>();
		}

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return IsRaycastLocationValid(sp, eventCamera, false);
        }

        /// <summary>
        /// When the flag is true, sp is taken as already measured from the rect's bottom-left
        /// corner and is used without conversion.
        /// </summary>
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera, bool isCalledFormBackCatherScript)
        {
            if (AlphaThreshhold == 0) return true;

			if (AlphaThreshhold >= 0.25f)
			{
				Size = new Vector2 (2, 2);
			} 

			_sprite = _image.sprite;
			var t = (RectTransform)transform;
            var p = sp;
			var localRelative = sp;

            if (!isCalledFormBackCatherScript)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, sp, eventCamera, out localRelative);
                // Converts the point to bottom-left-based local coordinates, so p.x ranges from 0
                // to rect.width.
                p = new Vector2(localRelative.x + t.pivot.x * t.rect.width, localRelative.y + t.pivot.y * t.rect.height);
            }

            // textureRect is the sprite's region within its texture, so every texel coordinate
            // below is offset by r.x and r.y.
            var r = _sprite.textureRect;
			var rect = t.rect;

            // Support for different Image.Type
            var x = 0;
            var y = 0;
            switch (_image.type)
            {
                // 9-Slice borders are handled differently
                case Image.Type.Sliced:
                    var border = _sprite.border;
                    // Borders map one to one in pixels and the middle is stretched: with border 10
                    // on each side, rect width 200, r.width 60 and p.x 105, x = r.x + 10 + (95 /
                    // 180) * 40, i.e. r.x + 31 after flooring.
                    if (p.x < border.x)
                    {
                        x = Mathf.FloorToInt(r.x + p.x);
                    }
                    else if (p.x > rect.width - border.z)
                    {
                        x = Mathf.FloorToInt(r.x + r.width - (rect.width - p.x));
                    }
                    else
                    {
                        x = Mathf.FloorToInt(r.x + border.x + ((p.x - border.x) / (rect.width - border.x - border.z)) * (r.width - border.x - border.z));
                    }

                    if (p.y < border.y)
                    {
                        y = Mathf.FloorToInt(r.y + p.y);
                    }
                    else if (p.y > rect.height - border.w)
                    {
                        y = Mathf.FloorToInt(r.y + r.height - (rect.height - p.y));
                    }
                    else
                    {
                        y = Mathf.FloorToInt(r.y + border.y + ((p.y - border.y) / (rect.height - border.y - border.w)) * (r.height - border.y - border.w));
                    }
                    break;
                case Image.Type.Simple:
                default:
                    // Maps proportionally: rect width 200, r.width 100 and p.x 50 give r.x + 25.
                    x = Mathf.FloorToInt(r.x + r.width * p.x / rect.width);
                    y = Mathf.FloorToInt(r.y + r.height * p.y / rect.height);
                    break;
            }

			// [80065. The puzzle element does not rotate in some cases] --- Start
            try
            {
                // The half-size of the sampled block comes from the DPI and the canvas scale and
                // is truncated to an int; in puzzle mode it is 1, which gives a 3x3 block.
                float heightMagnifier = lannebex.domain.AppController.Instance.GUIParams.DPI / (5f * GameObject.Find("LevelPanel").transform.GetComponentInParent<CanvasScaler>().scaleFactor);
				if (GameLogicPuzzle.Instance != null)
				{
					heightMagnifier = 1;
				}
				Size = new Vector2(heightMagnifier, heightMagnifier);
                int factorX = (int) Size.x;
                int factorY = (int) Size.y;
                var threshhold = AlphaThreshhold;

				// The block is clamped to the texture bounds; at x = 0 with factor 1, only columns
				// 0 and 1 are read.
				var x_start = Mathf.Max(0, x - factorX);
				var x_end = Mathf.Min(x + factorX, _sprite.texture.width-1);
				var y_start = Mathf.Max(0, y - factorY);
				var y_end = Mathf.Min(y + factorY, _sprite.texture.height-1);
				// GetPixels throws a UnityException when the texture is not readable, which is
				// handled by the catch below.
				var pixels = _sprite.texture.GetPixels(x_start, y_start, x_end - x_start + 1, y_end - y_start + 1);
				foreach (var pixle in pixels)
				{
					if (pixle.a > threshhold) return true;
				}

				return false;

            }
            catch (UnityException e)
            {
                NortevikUtils.NortevikDebugError("TIMETRAP RaycastMask: Texture " + _sprite.texture.name + " is not readable with exeption: " + e);
                // Removes only this component, after which raycasts on the Image are no longer
                // filtered by alpha.
                Destroy(this);
                return false;
            }
			// [80065. The puzzle element does not rotate in some cases] --- End
        }

    }
}
