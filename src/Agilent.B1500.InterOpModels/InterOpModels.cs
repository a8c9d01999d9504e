using System;
using System.Drawing;

namespace Agilent.B1500.InterOpModels
{
	/// <summary>
	/// Carries an image, such as a provider's icon, to the user interface.
	/// </summary>
	[Serializable]
	public class RasterImageBearer
	{
		private readonly Image image;

		public RasterImageBearer(Image image)
		{
			this.image = image;
		}

		public Image Image
		{
			get { return image; }
		}
	}

	/// <summary>
	/// A MarshalByRefObject whose lease does not expire.
	/// </summary>
	public abstract class AutoMarshalByRefObject : MarshalByRefObject
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
