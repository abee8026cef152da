/*
 * Builds a fixed, shared catalog of spiral curve types for selection lists, and defines the item
 * type it holds. The static constructor fills the list once and sorts the named spirals by name.
 * It then puts the arc and a hidden various entry in front. Items raise change notifications only
 * for IsVisible.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CurveDrawerNS.Misc;

namespace CurveDrawerNS.Entities.Data
{
	public static class AllAssociatedCurveTypes
	{
		private static List<AssociatedCurveTypeItem> curveTypes;

		static AllAssociatedCurveTypes()
		{
			curveTypes = new List<AssociatedCurveTypeItem>();

			curveTypes.Add(new AssociatedCurveTypeItem("clothoid", AssociatedSpiralType.Clothoid));
			curveTypes.Add(new AssociatedCurveTypeItem("bloss", AssociatedSpiralType.Bloss));
			curveTypes.Add(new AssociatedCurveTypeItem("cubic parabola", AssociatedSpiralType.CubicParabola));
			curveTypes.Add(new AssociatedCurveTypeItem("sinusoid", AssociatedSpiralType.Sinusoid));
			curveTypes.Add(new AssociatedCurveTypeItem("sine half-wave", AssociatedSpiralType.SineHalfWave));
			curveTypes.Add(new AssociatedCurveTypeItem("japanese cubic", AssociatedSpiralType.JapaneseCubic));
			curveTypes.Add(new AssociatedCurveTypeItem("biquadratic", AssociatedSpiralType.Biquadratic));


			// Alphabetically by name
			CurveTypes = CurveTypes.OrderBy(x => x.Name).ToList();

			AssociatedCurveTypeItem arcTypeItem = new AssociatedCurveTypeItem("arc", AssociatedSpiralType.Arc);
			CurveTypes.Insert(0, arcTypeItem);

			AssociatedCurveTypeItem variousTypeItem = new AssociatedCurveTypeItem("various", AssociatedSpiralType.Various);
			CurveTypes.Insert(0, variousTypeItem);
			// The placeholder stays in the list but is flagged hidden, so views bound to IsVisible
			// can leave it out.
			variousTypeItem.IsVisible = false;
		}

		/// <summary>
		/// Типы спиралей.
		/// </summary>
		public static List<AssociatedCurveTypeItem> CurveTypes { get => curveTypes; set => curveTypes = value; }

	}




	public class AssociatedCurveTypeItem : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}



		#region Propertys
		string name = string.Empty;
		/// <summary>
		/// Имя.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}


		AssociatedSpiralType group = AssociatedSpiralType.Various;
		/// <summary>
		/// Тип кривой.
		/// </summary>
		public AssociatedSpiralType CurveType
		{
			get { return group; }
			set { group = value; }
		}

		bool isVisible = true;


		public bool IsVisible
		{
			get => isVisible;
			set
			{
				// Raises the event only on an actual change, so assigning the same value again
				// notifies nobody.
				if (isVisible != value)
				{
					isVisible = value;
					OnPropertyChanged("IsVisible");
				}
			}
		}




		#endregion


		public AssociatedCurveTypeItem(string name, AssociatedSpiralType curveType)
		{
			Name = name;
			CurveType = curveType;
		}

		/// <summary>
		/// The copy keeps the name and type but starts visible, because IsVisible is not carried
		/// over.
		/// </summary>
		public AssociatedCurveTypeItem Clone()
		{
			return new AssociatedCurveTypeItem(this.Name, this.CurveType);
		}
	}
}
