/// <summary>
/// A sealed CurveBuilderBase subclass whose only state is a read-only CurveRepository.
/// </summary>
internal sealed class CurveBuilder : CurveBuilderBase
    {
        private readonly CurveRepository _repository;
    }
