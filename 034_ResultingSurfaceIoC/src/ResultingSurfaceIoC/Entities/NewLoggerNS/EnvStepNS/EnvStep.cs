/*
 * Forms a tree of progress steps, where each step has a fixed number of child slots. A child
 * reports its percentage up to its parent, which converts it into its own share of 100 and passes
 * that further up. Finishing a step sets it to 100 and cascades the finish down to every child
 * wired in through AddChild. IntValueChanged reports the rounded-up percentage together with the
 * step's Level.
 */
using System;

namespace ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS
{
  public class EnvStep
  {
    private readonly object _locker = new object();

    private double _percentWeight;
    private string _name;
    public readonly int Level;
    private EnvStep[] _childSteps;
    public EnvStep Parent;

    private double _value;
    private int _intValue;
    private int _currentPosition;

    public EnvStep(string name, int childStepsCount, int level)
    {
      _name = name;
      Level = level;
      _childSteps = new EnvStep[childStepsCount];
      // Each child carries an equal share; for example, 4 children give 25 each.
      _percentWeight = 100.0 / childStepsCount;
    }
    public string Name => _name;
    public event Action<int, int>? IntValueChanged;
    public event Action<double>? ChildValueChanged;
    public event Action? ParentValueFinished;
    public int CurrentChildPosition => _currentPosition;
    public int ChildsCount => _childSteps.Length;

    public void AddChild(EnvStep childStep)
    {
      lock (_locker)
      {
        // Once every slot is filled, further children are ignored and not wired.
        if (_currentPosition > _childSteps.Length - 1)
        {
          return;
        }
        _childSteps[_currentPosition] = childStep;

        _currentPosition += 1;

        childStep.Parent = this;
        // Progress flows up through ChildValueChanged, and a finish flows down through
        // ParentValueFinished.
        childStep.ChildValueChanged += HandleSuccessfulChildCompleted;
        ParentValueFinished += childStep.HandleFinishTask;
      }
    }

    private void HandleFinishTask()
    {
      lock (_locker)
      {
        _value = 100;
        var oldIntValue = _intValue;
        _intValue = 100;
        if (oldIntValue != _intValue)
        {
          IntValueChanged?.Invoke(_intValue, Level);
        }
        ParentValueFinished?.Invoke();
      }
    }

    private void HandleSuccessfulChildCompleted(double percent)
    {
      // Children added before the latest one count as complete. For example, with 4 slots, 3
      // children added and the latest at 40%: 25·2 + 40·25/100 = 60.
      _value = _percentWeight * (_currentPosition - 1) + (percent * _percentWeight / 100);
      if (_value > 100)
      {
        _value = 100;
      }
      var oldValue = _intValue;
      // Rounded up, and IntValueChanged fires only when the integer value changes.
      _intValue = (int)Math.Ceiling(_value);
      if (_intValue != oldValue)
      {
        IntValueChanged?.Invoke(_intValue, Level);
      }
      ChildValueChanged?.Invoke(_value);
    }

    public void Finish()
    {
      // Reports 100 to the parent and cascades the finish to the wired children.
      _value = 100;
      _intValue = 100;
      ChildValueChanged?.Invoke(_value);
      ParentValueFinished?.Invoke();
    }

    public void InvokeIntValueChanged()
    {
      IntValueChanged?.Invoke(_intValue, Level);
    }
  }
}
