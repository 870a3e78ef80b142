namespace DravoTec.WinForms.Statistical {
	using System;
	using System.Collections;
	using System.ComponentModel;

	#region Studies object
	/// <summary>
	/// Represents the collection of studies
	/// </summary>
	public sealed partial class StudiesCollection : System.Collections.CollectionBase {
		private Statistics stats = null;

		public StudiesCollection() {}

		internal StudiesCollection(Statistics stats) {
			this.stats = stats;
		}

		internal void AttachToChart() {
			foreach (Study s in this.List) {
				s.UpdateChart();
			}
		}

		internal void DetachFromChart() {
			foreach (Study s in this.List) {
				s.Detach();
			}
		}

		internal void SetStatistics(Statistics stats) {
			this.stats = stats;
			foreach (Study s in this.List) {
				s.Attach(stats);
			}
		}

		#region Collection members
		/// <summary>
		/// Each inserted study is bound to the owning statistics before the studies are
		/// invalidated, so it can compute with the current data.
		/// </summary>
		protected override void OnInsert(int index, Object value) {
			base.OnInsert(index, value);
			Study study = value as Study;
			if (study != null) {
				study.Attach(this.stats);
			}
			if (this.stats != null) {
				// Adding a study turns on the legend box whenever it is serialized (not when the
				// studies are attached again after a save or open, nor on every recalculation,
				// which would undo the user's hiding it).
				if (this.stats.ShouldSerializLegendBox()) {
					this.stats.LegendBox.Visible = true;
				}
				this.stats.InvalidateStudies();
			}
		}
		/// <summary>
		/// Detaches before base removal so the study can undo its chart changes while it is still
		/// listed.
		/// </summary>
		protected override void OnRemove(int index, Object value) {
			Study study = value as Study;
			if (study != null) {
				study.Detach();
			}
			base.OnRemove(index, value);
			if (this.stats != null) {
				this.stats.InvalidateStudies();
			}
		}
		/// <summary>
		/// Items are already gone after base.OnClear, so DetachFromChart iterates an empty list
		/// here.
		/// </summary>
		protected override void OnClear() {
			base.OnClear();
			this.DetachFromChart();
			if (this.stats != null) {
				if (this.stats.ShouldSerializLegendBox()) {
					this.stats.LegendBox.Visible = true;
				}
				this.stats.InvalidateStudies();
			}
		}
		/// <summary>
		/// The hooks above run before the list changes; the statistics toolbar button follows the
		/// number of studies once it has changed.
		/// </summary>
		protected override void OnInsertComplete(int index, Object value) {
			base.OnInsertComplete(index, value);
			if (this.stats != null) this.stats.UpdateTools();
		}
		protected override void OnRemoveComplete(int index, Object value) {
			base.OnRemoveComplete(index, value);
			if (this.stats != null) this.stats.UpdateTools();
		}
		protected override void OnClearComplete() {
			base.OnClearComplete();
			if (this.stats != null) this.stats.UpdateTools();
		}

		/// <summary>
		/// Adds an study
		/// </summary>
		public void Add(Study study) {
			// Studies whose ID is -1 are silently ignored.
			if (study.ID != -1)
				List.Add(study);
		}

		/// <summary>
		/// AddTitle adds a study used as a Title
		/// </summary>
		public StudyCustom AddTitle(String text) {
			// Titles all share ID 0, so InternalFind of a Custom ID 0 returns only the first
			// title.
			StudyCustom item = new StudyCustom(0, text);
			Add(item);
			return item;
		}

		/// <summary>
		/// AddGroup adds a group of value appropreate for the dataset plotted
		/// Call Add methods to further customize the individual values
		/// </summary>
		public void Add(StudyGroup group) {
			// Each group adds a title followed by its studies in display order; an unknown group
			// adds nothing. The groups read text from stats, so they need a collection built with
			// a Statistics object.
			switch (group) {
				default:
					break;
				case StudyGroup.CentralTendencyMean:
					AddTitle(stats.ResourceString("ct"));
					Add(Analysis.Mean);
					Add(Analysis.Range);
					Add(Analysis.StandardDeviation);
					Add(Analysis.Variance);
					Add(Analysis.StandardError);
					Add(Analysis.Skewness);
					Add(Analysis.Kurtosis);
					Add(Analysis.ZScores);
					Add(Analysis.ErrorBars);
					break;
				case StudyGroup.CentralTendencyMedian:
					AddTitle(stats.ResourceString("ct"));
					Add(Analysis.Median);
					Add(Analysis.Range);
					Add(Analysis.LowerQuartile);
					Add(Analysis.UpperQuartile);
					Add(Analysis.IQR);
					break;
				case StudyGroup.XYCorrelation:
					AddTitle(stats.ResourceString("xy"));
					Add(Analysis.RegressionLine);
					Add(Analysis.PearsonCorrelationCoefficient);
					Add(Analysis.CoefficientOfDetermination);
					Add(Analysis.StandardErrorOfEstimate);
					Add(Test.RegressionFTest);
					Add(Test.RegressionTTest);
					break;
				// Three titled blocks list sums of squares, degrees of freedom and mean squares,
				// with each row renamed treatments, error or total; the F value and its test end
				// the group without indentation.
				case StudyGroup.Anova: {
					Study node;
					AddTitle(stats.ResourceString("anova"));
					AddTitle(stats.ResourceString("sos"));
					node = Add(AnalysisMulti.AnovaSSTR);
					node.Text = stats.ResourceString("treatments");
					node = Add(AnalysisMulti.AnovaSSE);
					node.Text = stats.ResourceString("error");
					node = Add(AnalysisMulti.AnovaSST);
					node.Text = stats.ResourceString("total");
					AddTitle(stats.ResourceString("dof"));
					node = Add(AnalysisMulti.AnovaDFNumerator);
					node.Text = stats.ResourceString("treatments");
					node = Add(AnalysisMulti.AnovaDFDenominator);
					node.Text = stats.ResourceString("error");
					node = Add(AnalysisMulti.AnovaDFTotal);
					node.Text = stats.ResourceString("total");
					AddTitle(stats.ResourceString("ms"));
					node = Add(AnalysisMulti.AnovaMSTR);
					node.Text = stats.ResourceString("treatments");
					node = Add(AnalysisMulti.AnovaMSE);
					node.Text = stats.ResourceString("error");
					node = Add(AnalysisMulti.AnovaF);
					node.Indented = false;
					node = Add(TestMulti.AnovaF);
					node.Indented = false;
					break;
				}
				case StudyGroup.TwoPopulations:
					AddTitle(stats.ResourceString("2p"));
					Add(TestMulti.FTestEqual);
					Add(TestMulti.TTestMeans);
					break;
				case StudyGroup.MatchedPopulations:
					AddTitle(stats.ResourceString("mp"));
					Add(TestMulti.FTestEqual);
					Add(TestMulti.TTestMatched);
					break;
				case StudyGroup.Spc:
					AddTitle(stats.ResourceString("spc"));
					Add(Analysis.Mean);
					Add(Analysis.Sigma1);
					Add(Analysis.Sigma2);
					Add(Analysis.Sigma3);
					Add(Analysis.Usl);
					Add(Analysis.Lsl);
					Add(Analysis.Cpk);
					Add(Test.Weco);
					break;
			}
		}

		/// <summary>
		/// Adds a single analysis
		/// </summary>
		public Study Add(Analysis analysis) {
			Study study = Study.CreateStudy(analysis);
			Add(study);
			return study;
		}

		/// <summary>
		/// Adds a single analysis
		/// </summary>
		public Study Add(AnalysisMulti analysis) {
			Study study = Study.CreateStudy(analysis);
			Add(study);
			return study;
		}

		/// <summary>
		/// Adds a single test
		/// </summary>
		public StudyTest Add(Test test) {
			StudyTest study = Study.CreateStudy(test);
			Add(study);
			return study;
		}

		/// <summary>
		/// Adds a single test
		/// </summary>
		public StudyTest Add(TestMulti test) {
			StudyTest study = Study.CreateStudy(test);
			Add(study);
			return study;
		}

		/// <summary>
		/// Adds a SF formula
		/// </summary>
		public StudyFormula Add(DistributionFormula distribution) {
			StudyFormula study = Study.CreateStudy(distribution);
			Add(study);
			return study;
		}

		/// <summary>
		/// Parameterized property that sets and gets the element at a specialized index.
		/// </summary>
		public Study this[int n] { get { return (Study) List[n]; } }
		/// <summary>
		/// Inserts an Item into the collection at a specific position
		/// </summary>
		public void Insert(int index, Study obj) { List.Insert(index, obj); }
		/// <summary>
		/// Removes an Item from the collection
		/// </summary>
		public void Remove(Study obj) { List.Remove(obj); }
		/// <summary>
		/// Determines whether an Item is in the collection
		/// </summary>
		public bool Contains(Study obj) { return List.Contains(obj); }
		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional System.Array, starting at the specified index of the target array.
		/// </summary>
		public void CopyTo(Study[] array, int index) { List.CopyTo(array, index); }
		/// <summary>
		/// Determines the index of a specific Item in the collection
		/// </summary>
		public int IndexOf(Study obj) { return List.IndexOf(obj); }
		#endregion
		/// <summary>
		/// Locates study in the collection. returns null if not found
		/// </summary>
		public Study Find(StudyType studyType, int id) {
			// IDs combine type and value as type times 100 plus value; for example a multi-group
			// test with value 3 has ID 303.
			id += (int) studyType * Study.IdOffset;
			return InternalFind(id);
		}
		internal Study InternalFind(int id) {
			foreach (Study node in this) {
				if (node.ID == id) {
					return node;
				}
			}
			return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddRange(Study[] items) {
			Study[] arrayItems = items;
			for (int i = 0; i < arrayItems.Length; i++) {
				Study item = arrayItems[i];
				this.Add(item);
			}
		}

	}
	#endregion

	#region StudyChangedEventArgs
	/// <summary>
	/// Event args for changing studies
	/// </summary>
	public sealed class StudyChangedEventArgs : EventArgs {
		Study study;
		internal StudyChangedEventArgs(Study study) {
			this.study = study;
		}

		/// <summary>
		/// Gets the study associated with the event
		/// </summary>
		public Study Study { get { return study; } }
	}
	#endregion

	#region StudyChangedEventHandler
	/// <summary>
	/// Represents the method that handles the <see cref="Statistical.Study.StudyChanged"/>, and <see cref="Statistical.Study.StudyTested"/>method of a <see cref="Statistical.Study"/>
	/// </summary>
	public delegate void StudyChangedEventHandler(Object sender, StudyChangedEventArgs e);
	#endregion
}
