/*
 * Exposes a chart's random-data settings as one expandable property object that forwards to a
 * DataValues instance. Series, Points, File and CompactedBy getters read from that instance. The
 * Series, Points and Style setters and Reset go through Update, which asks it to resize and
 * re-randomize unless Style contains Disabled. Attach or the internal constructor must supply the
 * instance first.
 */
using System;
using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Sets random number properties.
	/// </summary>
	[System.ComponentModel.DisplayName("Data")]
	[System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
	public class RandomData : DravoTec.WinForms.Internal.IPersistable
	{
		/// <summary>
		/// Set only by the internal constructor or Attach; the data properties dereference it, so
		/// it is null after the public constructor until Attach runs.
		/// </summary>
		private DataValues  _data;
		private RandomDataStyles  _style;

		public RandomData()
		{
		}

		internal RandomData(DataValues data)
		{
			_data = data;
		}

		private bool DesignMode
		{
			get {return _data.Ambient.DesignMode;}
		}

		/// <summary>
		/// Updates the chart with the new Random values.
		/// </summary>
		public void Update()
		{
			Update(0, 0, DravoTec.WinForms.Internal.RandomFlags.Invalidate);
		}

		/// <summary>
		/// The Series and Points setters pass zero for the dimension they are not changing.
		/// </summary>
		private void Update(int newSeries, int newPoints, DravoTec.WinForms.Internal.RandomFlags flags)
        {
			// While Disabled is set nothing is resized, so Series and Points writes are dropped
			// and their getters keep the old counts.
			if ((_style & RandomDataStyles.Disabled)!=0)
				return;
			_data.ResizeAndRandomize(newSeries, newPoints, flags);
		}

		internal void Attach(DataValues data)
		{
			_data = data;
		}

		public override string ToString()
		{
			return "Data Settings";
		}

		/// <summary>
		/// Describes the File attribute.
		/// </summary>
		[
        Browsable(false),
        DefaultValue(null),
        NotifyParentProperty(true)]
		public string File
		{
			get
			{
				return _data.RandomDataFile;
			}
			set
			{
				_data.RandomDataFile = value;
			}
		}

		/// <summary>
		/// Describes the Series attribute.
		/// </summary>
		[
        DefaultValue(3),
        NotifyParentProperty(true),
        EldevexDescription("Data.Series")]
		public int Series
		{
			set
			{
				Update(value, 0, DravoTec.WinForms.Internal.RandomFlags.Invalidate);
			}
			get
			{
				return _data.Series;
			}
		}

		/// <summary>
		/// Describes the Points attribute.
		/// </summary>
		[
        DefaultValue(10),
        EldevexDescription("Data.Points"),
        NotifyParentProperty(true)]
		public int Points
		{
			set
			{
				Update(0, value, DravoTec.WinForms.Internal.RandomFlags.Invalidate);
			}
			get
			{
				return _data.Points;
			}
		}

		/// <summary>
		/// Describes the RandomDataStyles attribute.
		/// </summary>
		[
        Browsable(false),
        DefaultValue(RandomDataStyles.None),
        NotifyParentProperty(true)]
		public RandomDataStyles Style
		{
			set
			{
				RandomDataStyles Old = _style;

				_style = value;

				// When Disabled is the only bit that changed (None to Disabled or back), nothing
				// is regenerated; any other change runs Update.
				if ((((_style ^ Old)) == RandomDataStyles.Disabled))
					return;
				Update(0, 0, DravoTec.WinForms.Internal.RandomFlags.Invalidate);
			}
			get
			{
				return _style;
			}
		}

		/// <summary>
		/// Describes the CompactedBy attribute.
		/// </summary>
		[
        DefaultValue(0.0),
        NotifyParentProperty (true),
        EldevexDescription("Data.CompactedBy")]
		public double CompactedBy
		{
			set
			{
				_data.CompactedBy = value;
			}
			get
			{
				return _data.CompactedBy;
			}
		}

		public void Reset()
		{
			_style = RandomDataStyles.None;
			// Style is cleared first so Disabled cannot block this Update; 3 and 10 match the
			// DefaultValue attributes of Series and Points.
			Update(3, 10, DravoTec.WinForms.Internal.RandomFlags.Invalidate);
		}

		void DravoTec.WinForms.Internal.IPersistable.Serialize(bool loading, DravoTec.WinForms.Internal.IPersistBase ar)
		{
			// Only Style is persisted, written straight to the field, so loading never triggers a
			// refresh.
			_style = (RandomDataStyles)ar.Serialize("RandomDataStyles", _style, RandomDataStyles.None);
		}
	}
}
