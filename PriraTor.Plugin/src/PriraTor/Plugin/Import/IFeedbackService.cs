/*
 * Gives import add-ons one contract for reaching the user: status text with a message type and
 * optional category, progress updates, plain messages, dialogs that return the user's choice, and
 * exception display. It also exposes the UI culture, hands work to the UI thread and opens help
 * pages by key.
 */
using System;
using System.Globalization;
using PriraTor.Common.Feedback;

namespace PriraTor.Common.Feedback
{
    /// <summary>
    /// The overloads that return values let a caller act on the result. ShowMessage with caption,
    /// buttons and icon returns a DialogResultEx to branch on. MarhsallToUIThreadSync returns the T
    /// that func produced, so func must have run before the call returns. MarshallToUIThread
    /// returns nothing. ReportProgress takes a total count and a current count, shown with its
    /// prefix.
    /// </summary>
    public interface IFeedbackService
    {
        /// <summary>
        /// Отобразить статусное сообщение
        /// </summary>
        void AddStatusText(string message, MessageType messageType);

        /// <summary>
        /// Отобразить статусное сообщение с категорией
        /// </summary>
        void AddStatusText(string message, MessageType messageType, MessageCategory category);

        /// <summary>
        /// Обновить состояние прогресса для процесса с отображением префикса
        /// </summary>
        void ReportProgress(string prefix, int all, int current);

        /// <summary>
        /// Начать отображение прогресса
        /// </summary>
        void StartProgress();

        /// <summary>
        /// Закончить отображение прогресса
        /// </summary>
        void EndProgress();

        /// <summary>
        /// Отобразить сообщение пользователю
        /// </summary>
        void ShowMessage(string message);

        /// <summary>
        /// Отобразить сообщение пользователю с запросом дальнейших действий
        /// </summary>
        /// <param name="message">Текст сообщения</param>
        /// <param name="caption">Заголовок сообщения</param>
        /// <param name="buttons">Набор кнопок для диалогового окна</param>
        /// <param name="icon">Пиктограмма</param>
        DialogResultEx ShowMessage(string message, string caption, MessageBoxButtonsEx buttons, MessageBoxIconEx icon);

        /// <summary>
        /// Отобразить экземпляр исключения пользователю
        /// </summary>
        void ShowExceptionMessage(Exception ex);

        /// <summary>
        /// Получить текущую культуру(язык)
        /// </summary>        
        CultureInfo GetUICulture();

        /// <summary>
        /// Метод запускает действие на UI-потоке
        /// </summary>
        void MarshallToUIThread(Action action);

        /// <summary>
        /// Метод запускает функцию на UI-потоке и возвращает результат работы
        /// </summary>
        T MarhsallToUIThreadSync<T>(Func<T> func);

        /// <summary>
        /// Вызывает страницу помощи по указанному ключу
        /// </summary>
        void ShowHelp(string helpKey);   

        /// <summary>
        /// Shows a file or other common dialog owned by the main window and returns the user's choice.
        /// </summary>
        System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.CommonDialog dialog);

        /// <summary>
        /// Shows a plugin's form modally over the main window and returns its dialog result.
        /// </summary>
        System.Windows.Forms.DialogResult ShowForm(System.Windows.Forms.Form form);

    }
}
