internal interface ISettingApplier
{
  void Apply(ResultSetting setting);
  void Apply(HighlightMode mode);
  void Apply(ModifySetting setting);
  void Apply(int value);
}
