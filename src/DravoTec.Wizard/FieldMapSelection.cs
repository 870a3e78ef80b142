/*
 * Bundles a field map collection with two integers that the constructor sets and plain properties
 * later replace without any checks.
 */
namespace DravoTec.Wizard {
	internal class FieldMapSelection {
		private DravoTec.WinForms.FieldMapCollection fieldMaps;
		private int mapPosition = 0;
		private int mapOrder = 0;
		/// <summary>
		/// No argument is validated, and the zero initializers on the fields are always overwritten
		/// here.
		/// </summary>
		public FieldMapSelection(DravoTec.WinForms.FieldMapCollection fieldMaps, int mapPosition, int mapOrder) {
			this.fieldMaps = fieldMaps;
			this.mapPosition = mapPosition;
			this.mapOrder = mapOrder;
		}
		public DravoTec.WinForms.FieldMapCollection FieldMaps {
			get {
				return fieldMaps;
			}
			set {
				this.fieldMaps = value;
			}
		}
		public int MapPosition {
			get {
				return mapPosition;
			}
			set {
				this.mapPosition = value;
			}
		}
		public int MapOrder {
			get {
				return mapOrder;
			}
			set {
				this.mapOrder = value;
			}
		}
	}
}
