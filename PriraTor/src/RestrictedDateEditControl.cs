using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Calendar;
using DevExpress.XtraEditors.Popup;
using PriraTor.DomainControls.RepositoryEditors;

/// <summary>
/// Элемент выбора даты с выделением дат в календаре
/// </summary>
public sealed class RestrictedDateEditControl : DateEdit
{
    static RestrictedDateEditControl()
    {
        // Runs once per process, before the first instance is created.
        RepositoryItemMyDateEdit.Register();
    }

    private List<DateTime> _highlightedDates = new List<DateTime>();
    private List<DateTime> _specialDates = new List<DateTime>();

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="RestrictedDateEditControl" />.
    /// </summary>
    public RestrictedDateEditControl()
    {
        DrawItem += OnCustomDrawDayNumberCell;
    }

    /// <summary>
    /// Возвращает список выделенных дат
    /// </summary>
    /// <returns>Список выделенных дат</returns>
    public List<DateTime> GetHighlightedDates()
    {
        return _highlightedDates;
    }

    /// <summary>
    /// Устанавливает список выделенных дат
    /// </summary>
    /// <param name="dates">список выделенных дат</param>
    public void SetHighlightedDates(List<DateTime> dates)
    {
        // The list is stored by reference, so a caller who changes it afterwards changes what is
        // drawn.
        _highlightedDates = dates;
    }

    /// <summary>
    /// Возвращает список особых дат
    /// </summary>
    /// <returns>Список особых дат</returns>
    public List<DateTime> GetSpecialDates()
    {
        return _specialDates;
    }

    /// <summary>
    /// Устанавливает список особых дат
    /// </summary>
    /// <param name="dates">Список особых дат</param>
    public void SetSpecialDates(List<DateTime> dates)
    {
        _specialDates = dates;
    }

    /// <summary>
    /// Отрисовывает ячейку дня календаря
    /// </summary>
    /// <param name="sender">Источник события</param>
    /// <param name="e">Параметры отрисовки</param>
    private void OnCustomDrawDayNumberCell(object sender, CustomDrawDayNumberCellEventArgs e)
    {
        var dateTime = e.Date;
        // List.Contains compares full DateTime values, so the time is dropped here. Stored dates
        // must be at midnight to match.
        var date = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);

        // An empty highlighted list dims nothing. A non-empty list dims every day that is not in
        // it.
        if (!GetHighlightedDates().Contains(date) && GetHighlightedDates().Count != 0)
            e.Style.ForeColor = Color.Azure;

        if (GetSpecialDates().Contains(date) && GetSpecialDates().Count != 0)
            e.Style.ForeColor = Color.Azure;

    }

    /// <summary>
    /// Строит интерфейс выбора даты
    /// </summary>
    /// <returns>интерфэйс даты</returns>
    protected override PopupBaseForm CreatePopupForm()
    {
        // The popup gets the lists as they are when it is created.
        return new DateEditPopupForm(this, GetHighlightedDates(), GetSpecialDates());
    }

    /// <summary>
    /// Получает тип имени редактора.
    /// </summary>
    /// <value>Название типа.</value>
    public override string EditorTypeName => "RestrictedDateEdit";

    /// <summary>
    /// Возвращает свойства редактора
    /// </summary>
    /// <returns>Свойства модели редактирования даты</returns>
    public RepositoryItemMyDateEdit GetRepositoryItem()
    {
        // Returns null if Properties is not a RepositoryItemMyDateEdit.
        return Properties as RepositoryItemMyDateEdit;
    }


}
