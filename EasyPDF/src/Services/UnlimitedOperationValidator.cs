/*
 * Adds no behaviour of its own: it is a BaseOperationValidator built with the prompt service,
 * document host and logger passed straight through.
 */
using System.Windows;
using EasyPDF.Interfaces;
using EasyPDF.Model;
using JetBrains.Annotations;
using AbLog.Commons.Interfaces;


namespace EasyPDF.Services
{
    internal class UnlimitedOperationValidator : BaseOperationValidator
    {
        [UsedImplicitly]
        public UnlimitedOperationValidator(IUserPromptService userPromptService, IAllDocumentsHost allDocumentsHost, IAbLog logger)
            : base(userPromptService, allDocumentsHost,logger)
        {
        }
    }
}
