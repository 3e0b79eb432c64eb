/*
 * Renders offscreen snapshots of GameObjects using a Camera and Light on the same GameObject, both
 * kept disabled between shots. For each shot it moves the objects onto the "Preview" layer, which
 * is the only layer the camera draws. It fits the camera to their combined renderer bounds and
 * renders once into a reused RenderTexture. It then restores the objects' layers and copies the
 * pixels into a new Texture2D.
 */
using System.Linq;
using UnityEngine;

namespace Garlarel.Preview
{
	using Utils;
	using Utils.Extensions;
	
	public class PreviewGenerator : MonoBehaviour
	{
		int _previewLayer = 0;
		Camera _camera;
		Light _light;
		RenderTexture _renderTexture;
		
		void Awake()
		{
			_camera = GetComponent<Camera>();
			_camera.enabled = false;
			
			_light = GetComponent<Light>();
			_light.enabled = false;
			
			// The culling mask holds only this layer, so a shot contains only the objects
			// temporarily moved onto it.
			_previewLayer = LayerMask.NameToLayer("Preview");
			_camera.cullingMask = LayerMask.GetMask(LayerMask.LayerToName(_previewLayer));
		}
		
		public Texture2D MakePreview(GameObject objectToPreview, Vector3 offset, int width, int height, Color backgroundColor, Vector3 pivotOffset, float lightPower = 0.0f, float lightRange = 0.0f)
		{
			// The single object is passed as a one-element array, and its offset acts as the
			// viewing direction.
			return MakePreview(new GameObject[]{objectToPreview}, offset, width, height, backgroundColor, pivotOffset, lightPower, lightRange);
		}
		
		/// <param name="direction">направление, из которого будем смотреть на объект</param>
		public Texture2D MakePreview(GameObject[] objectsToPreview, Vector3 direction, int width, int height, Color backgroundColor, Vector3 pivotOffset, float lightPower = 0.0f, float lightRange = 0.0f)
		{
			// подготавливаем рендер-текстуру
			// пересоздаём её только при необходимости
			if (_renderTexture == null || _renderTexture.width != width || _renderTexture.height != height) {
				// The texture is kept between calls and rebuilt only when the requested size
				// changes; the old one is destroyed, which releases it.
				if (_renderTexture != null)
					Destroy(_renderTexture);
				_renderTexture = new RenderTexture(width, height, 1)
				{
					antiAliasing = 16
				};
			}
			
			// устанавливаем слои превью дочерним объектам
			var originalLayers = objectsToPreview
				.Select(gameObj=>gameObj.SetLayerRecursively(_previewLayer))
				.ToList();
			
			// находим размеры рамки объекта
			var bounds = new Bounds(objectsToPreview[0].transform.position, Vector3.zero);
			// The bounds start as a point at the first object's position, so that point is always
			// included and the array needs at least one element.
			foreach (var gameObj in objectsToPreview)
			{
				var mrs = gameObj.GetComponentsInChildren<Renderer>();
				if (mrs != null && mrs.Length != 0)
				{
					foreach (var mr in mrs)
						if (mr != null)
							bounds.Encapsulate(mr.bounds);
				}
				else
					bounds.Encapsulate(gameObj.transform.position);
			}
			
			// Включаем освещение
			_light.enabled = true;
			// Both default to 0, which leaves this light with no intensity or range for the shot.
			_light.intensity = lightPower;
			_light.range = lightRange;
			
			// дистанция, на которой камера видит весь объект с заданным углом и размерами рамки
			// рассчитываем, исходя из уравнения B = 2*c*tg(fov/2)
			// где B - размер объекта, c - дистанция до объекта и fov - угол обзора
			var distance = bounds.extents.magnitude / Mathf.Tan(_camera.fieldOfView / 2 * Mathf.Deg2Rad); 
			
			// располагаем камеру
			_camera.transform.position = bounds.center + direction.normalized * distance;

			// камера смотрит на ModelBoundsCenter с учётом смещения PreviewPivot
			_camera.transform.LookAt(bounds.center + pivotOffset);
			
			// устанавливаем параметры камеры и включаем её на одну отрисовку
			_camera.enabled = true;
			_camera.clearFlags = CameraClearFlags.SolidColor;
			_camera.backgroundColor = backgroundColor;
			_camera.targetTexture = _renderTexture;
			
			// делаем фотографию
			_camera.Render();
			
			// выключаем камеру и освещение
			_camera.targetTexture = null;
			// The camera and light are switched off right after the single Render call, so they
			// draw nothing in the normal frame loop.
			_camera.enabled = false;
			_light.enabled = false;
			
			// сбрасываем слои игровых объектов
			foreach (var (i, gameObj) in objectsToPreview.Enumerate())
				gameObj.SetLayersRecursively(originalLayers[i], true);
			
			// генерируем на основе результата
			RenderTexture.active = _renderTexture;
			// The snapshot is 24-bit color with mipmaps, and Apply(true) builds them. The layers
			// were already restored, since the pixels are in the render texture.
			var image = new Texture2D(width, height, TextureFormat.RGB24, true);
			image.ReadPixels(new Rect(0, 0, width, height), 0, 0); // читаем активную RenderTexture
			image.Apply(true);
			RenderTexture.active = null;
			return image;
		}
	}
}
