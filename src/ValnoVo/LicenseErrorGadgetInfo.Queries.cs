/*
 * The queries BaseInfo declares abstract that LicenseErrorGadgetInfo.cs does not hold. As its other
 * queries, they answer with false or null: the placeholder is never dirty, keeps no mask change, is
 * not transparent in the sidebar (PrepareForPaintMask returns the opaque cookie value 30, as
 * ChartInfo does when it is not transparent) and has no gadget type of its own.
 */
namespace ValnoVo
{
	internal partial class LicenseErrorGadgetInfo
	{
		public override bool ChangeMask
		{
			get { return false; }
		}

		public override bool Dirty
		{
			get { return false; }
			set { }
		}

		public override bool TransparentInSidebar
		{
			get { return false; }
		}

		public override string Identifier
		{
			get { return null; }
		}
	}
}
