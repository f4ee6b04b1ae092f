/*
 * Operations that a validator is asked to allow, optionally with data describing the case.
 */
namespace EasyPDF.Interfaces
{
    public enum Operation
    {
        ImportDocument,
        AddNewDocument,
        RotatePage
    }

    public interface IOperationValidator
    {
        bool IsOperationAllowed(Operation operation, object data = null);

        /// <summary>
        /// This overload also hands back, through an out flag, whether the caller should abort the
        /// whole batch of operations.
        /// </summary>
        bool IsOperationAllowed(Operation operation, out bool abortBatch, object data = null);
    }
}
