/*
 * Defines what an import plugin gives the host: an id and descriptive text, up to three buttons
 * with labels and enabled flags, and an optional setup dialog. DoImport receives the context and
 * the button that was pressed, and returns the statements it produced.
 */
using System.Collections.Generic;
using PriraTor.Plugin.Model;

namespace PriraTor.Plugin.Import
{
    public enum ImportButton
    {
        First,
        Second,
        Third,
        /// <summary>
        /// Alias with the same value as Second, so both names compare equal.
        /// </summary>
        Button2 = Second
    }

    public interface IImportPlugin
    {
        void Initialize(ImportContext services);

        void Destruct();

        string ShortDescription { get; }

        string ID { get; }

        string FirstButtonText { get; }

        string SecondButtonText { get; }

        string ThirdButtonText { get; }

        bool FirstButtonEnabled { get; }

        bool SecondButtonEnabled { get; }

        bool ThirdButtonEnabled { get; }

        bool HasSetup { get; }

        void ShowSetup();

        bool Hidden { get; }

        List<Statement> DoImport(ImportContext services, ImportButton buttonClicked);
    }
}
