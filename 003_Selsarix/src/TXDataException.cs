namespace Selsarix
{
    /// <summary>
    /// Data-layer error type caught on its own in ImportDocument; it adds nothing to
    /// ProgramException besides its type.
    /// </summary>
    public class TXDataException : GalvaRo.Framework.Library.ProgramException
    {
        public TXDataException(GalvaRo.Framework.Library.ErrorSeverity ErrorSeverityToInitialiseWith, string ErrorSourceToInitialiseWith, string ErrorCauseToInitialiseWith, string ErrorMessageToInitialiseWith) :
            base(ErrorSeverityToInitialiseWith, ErrorSourceToInitialiseWith, ErrorCauseToInitialiseWith, ErrorMessageToInitialiseWith)
        {
        }
    }
}
