/*
 * Abstract base whose subclasses build a runtime effect for a device type.
 */
using System;

namespace Renlerio.Imaging.Lib.Core.Effect
{
	[Serializable]
	public abstract class Effect : ImagingObject
	{
		public abstract Runtime.IRuntimeEffect CreateRuntimeEffect(Type deviceType);
	}
}
