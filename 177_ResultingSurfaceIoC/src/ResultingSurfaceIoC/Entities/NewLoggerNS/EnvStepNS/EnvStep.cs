using System;

namespace ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS {
	/// <summary>Класс шага. Способен сам считать свое заполнение от заполнения дочерних шагов</summary>
	public class EnvStep {
		/// <summary>Значение прогрессБара, которое дает завершение шага в завершенности родительского шага</summary>
		private double parentChildOnePartValue;
		
		/// <summary>Название шага</summary>
		private string name;
		
		/// <summary>Уровень прогрессбара</summary>
		public readonly int Level;
		
		/// <summary>Все дочерние шаги</summary>
		private EnvStep[] childSteps;

		/// <summary>Родитель данного шага</summary>
		public EnvStep Parent;
		
		/// <summary>Текущее значение прогрессБара шага</summary>
		private double currentValue;
		
		/// <summary>Текущее округленное значение прогрессБара шага</summary>
		private int roundedCurrentValue;
		
		/// <summary>Вызывается когда изменяется округленное значение прогрессБара шага</summary>
		private Action<int, int> intValueChanged;
		
		/// <summary>Вызывается когда изменяется текущее значение прогрессБара шага</summary>
		private Action<double> childValueChanged;
		
		/// <summary>Вызывается когда изменяет текущее значение шага этот шаг</summary>
		private Action parentValueFinished;
		
		/// <summary>Обьект для синхронизации</summary>
		private readonly object syncObj = new();
		
		/// <summary>Позиция очередного дочернего шага в списке</summary>
		private int _currentChildPosition;

		/// <summary>Конструктор класса</summary>
		/// <param name="name">Название шага</param>
		/// <param name="childStepsCount">Количество дочерних шагов</param>
		/// <param name="level">Уровень шага</param>
		public EnvStep( string name, int childStepsCount, int level ) {
			this.name = name;
			Level = level;
			childSteps = new EnvStep[ childStepsCount ];
			// Each child contributes an equal share: with 4 children each completed child adds 25.
			// A count of zero gives infinity.
			parentChildOnePartValue = 100.0 / childStepsCount;
		}

		public string Name => name;
		public event Action<int, int> IntValueChanged {
			add => intValueChanged += value;
			remove => intValueChanged -= value;
		}

		public event Action<double> ChildValueChanged {
			add => childValueChanged += value;
			remove => childValueChanged -= value;
		}
		
		public event Action ParentValueFinished {
			add => parentValueFinished += value;
			remove => parentValueFinished -= value;
		}
		public int CurrentChildPosition => _currentChildPosition;
		public int ChildsCount => childSteps.Length;

		/// <summary>Добавляет дочерний шаг в список и выставляет параметры для расчетов</summary>
		/// <param name="childStep">Дочерний шаг для добавления</param>
		public void AddChild( EnvStep childStep ) {
			// synchronization is needed because EnvSteps with the same Level link to each other
			lock ( syncObj ) {
				// Children beyond the declared count are silently ignored.
				if ( _currentChildPosition > childSteps.Length - 1 ) { return; }
				childSteps[ _currentChildPosition ] = childStep;
				_currentChildPosition++;
				childStep.Parent = this;
				childStep.ChildValueChanged += cildrenValueFinished;
				// Finishing this step cascades down: every child is forced to 100 through
				// parentValueChangedFinished.
				ParentValueFinished += childStep.parentValueChangedFinished;
			}
		}

		/// <summary>Вызывается когда завершается родительский шаг, и завершает текущий шаг</summary>
		private void parentValueChangedFinished() {
			lock ( syncObj ) {
				currentValue = 100;

				var oldRoundedValue = roundedCurrentValue;
				roundedCurrentValue = 100;
				if ( oldRoundedValue != roundedCurrentValue ) {
					intValueChanged?.Invoke( roundedCurrentValue, Level );
				}

				parentValueFinished?.Invoke();
			}
		}
		
		/// <summary>Изменяет текущее значения шага</summary>
		/// <param name="currentChildValue">Текущее значение изменяемого дочернего шага</param>
		private void cildrenValueFinished( double currentChildValue ) {
			// Assumes the reporting child is the last one added: the earlier children count as
			// complete, and the current child adds its percentage of one share. With 4 children,
			// the 3rd child at 50 gives 50 + 12.5 = 62.5.
			currentValue = ( parentChildOnePartValue * ( _currentChildPosition - 1 ) ) + ( ( currentChildValue * parentChildOnePartValue ) / 100 );

			if ( currentValue > 100 ) { currentValue = 100; }

			var oldRoundedValue = roundedCurrentValue;
			// Rounding up means any progress above a whole number shows the next percent, so 62.5
			// shows as 63.
			roundedCurrentValue = (int)Math.Ceiling( this.currentValue );
			if ( roundedCurrentValue != oldRoundedValue ) {
				intValueChanged?.Invoke( roundedCurrentValue, Level );
			}

			childValueChanged?.Invoke( currentValue );
		}

		/// <summary>Завершает отчет данного шага</summary>
		public void Finish() {
			this.currentValue = 100;
			this.roundedCurrentValue = 100;
			// Reports 100 upward to the parent and then forces all children to completion.
			this.childValueChanged?.Invoke( currentValue );
			this.parentValueFinished?.Invoke();
		}

		/// <summary>Вручную вызывает изменение отчета</summary>
		public void InvokeIntValueChanged() {
			intValueChanged?.Invoke( this.roundedCurrentValue, this.Level );
		}
	}
}
