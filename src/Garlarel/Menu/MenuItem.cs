using TMPro;
using UnityEngine;

namespace Garlarel.Menu
{
    /// <summary>
    /// One entry of the scene menu, showing a sprite and a name and holding the scene and resource
    /// paths that selecting it uses.
    /// </summary>
    public class MenuItem : MonoBehaviour
    {
        public string JScene
        {
            get;
            private set;
        }

        public string ResourcesPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Image and text sizes are added per axis; MenuCylinder uses the y sum as the row height.
        /// </summary>
        public Vector2 MenuItemSize => _imageSize + _textFieldSize;

        public SpriteRenderer Renderer => _sprite;

        [SerializeField] private Vector2 _imageSize;
        [SerializeField] private Vector2 _textFieldSize;
        [SerializeField] private SpriteRenderer _sprite;
        [SerializeField] private TextMeshPro _text;
        [SerializeField] private BoxCollider _collider;


        public void Initialize(Sprite sprite, string name, string jscenePath, string resourcePath)
        {
            _sprite.sprite = sprite;
            _text.text = name;
            JScene = jscenePath;
            ResourcesPath = resourcePath;
            // The collider matches the sprite's bounds, and the text area is not included.
            _collider.size = sprite.bounds.size;
        }

        private void OnDestroy()
        {
            // The item destroys its sprite, the text mesh and the collider along with itself.
            Destroy(_sprite.sprite);
            Destroy(_text.meshFilter.sharedMesh);
            Destroy(_collider);
            
        }
    }
}
