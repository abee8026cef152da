namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    /// <summary>
    /// Перечисление, отображающее источник, но не отправителя,
    /// события, связанного с отменой выбора элементов
    ///
    /// В зависимости от контекста необходимо
    /// делать разные операции
    /// </summary>
    public enum EscSender
    {
        /// <summary>
        /// Пользователь нажал Esc
        /// </summary>
        User,

        /// <summary>
        /// Нажали Apply у части плагина, где происходят манипуляции с
        /// исходной поверхностью
        /// 
        /// Здесь нужно отменить назначение поверхности и запустить диалог
        /// </summary>
        SpecifySurfaceApply
    }
}
