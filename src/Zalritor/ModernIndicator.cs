/*
 * Extends Indicator with two public textures and adds no behaviour.
 */
using UnityEngine;
using Terrax;

namespace Zalritor
{
	public class ModernIndicator : Indicator
	{
		public Texture2D HlineTexture;
		public Texture2D HlineStepTexture;
	}
}
