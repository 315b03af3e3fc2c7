/*
 * Builds a WPF grid that shows a collection as a table: one column per bindable property of the
 * item type, up to three header rows (merged category labels, display names, units), then one data
 * row per item. Excecute is the entry point and may run once. It collects the property descriptors
 * (following proxy attributes into nested objects), sorts them, and builds columns and headers
 * while filling the descriptor-to-column dictionary. It then creates data rows whose cells get
 * databinders from that dictionary. Dispose is also hooked to the grid's Disposed event, so the
 * binder is torn down with its grid.
 */
using Calvitro.CommandStacking;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace Calvitro.Gui.Wpf.Controls
{
  public class CalvitroDataGrid2CollectionBinder : IDisposable
  {
    /// <summary>
    /// Builds the databinder for one cell from the property, the object that owns it (already
    /// resolved through any proxy parents) and the target cell; BindCellDataCallback defaults to
    /// BindCellDataStandard.
    /// </summary>
    public delegate IDatabinder BindCellDataHandler(PropertyDescriptor propertyDescr, Object component, CalvitroDataGrid2.Cell cell);

    /// <summary>
    /// Raised once per data row, after all of that row's cells have been bound.
    /// </summary>
    public event AddRowEventHandler RowChange;

    private readonly List<IDisposable> m_disposeList = new List<IDisposable>();

    /// <summary>
    /// The source items are read once, in Excecute, and copied into a list; later changes to the
    /// collection are not picked up by this class.
    /// </summary>
    protected readonly System.Collections.IEnumerable m_collection;
    public System.Collections.IEnumerable Collection
    {
      get { return m_collection; }
    }
    /// <summary>
    /// Type whose properties become columns, unless ViewModelService is set, in which case its
    /// ModelType is used.
    /// </summary>
    protected readonly System.Type m_itemType;
    protected CalvitroDataGrid2 m_dataGrid;
    public CalvitroDataGrid2 DataGrid
    {
      get { return m_dataGrid; }
    }
    private bool m_setHorizontalAlignment = true;
    public bool SetHorizontalAlignmentOption
    {
      get { return m_setHorizontalAlignment; }
      set { m_setHorizontalAlignment = value; }
    }
    private bool m_showrowCategories = true;
    public bool ShowRowCategories
    {
      get { return m_showrowCategories; }
      set { m_showrowCategories = value; }
    }
    private bool m_showUnitRow = true;
    public bool ShowUnitRow
    {
      get { return m_showUnitRow; }
      set { m_showUnitRow = value; }
    }
    /// <summary>
    /// Count of header rows (0 to 3) written by Excecute, so also the index of the first data row.
    /// </summary>
    protected int m_dataStartRowIndex = 0;
    public int DataStartRowIndex
    {
      get { return m_dataStartRowIndex; }
    }
    /// <summary>
    /// Filled during Excecute in column order; InitializeDataRow walks it to bind every cell of a
    /// new row.
    /// </summary>
    protected readonly  Dictionary<BindingPropertyDescriptor, CalvitroDataGrid2.Column> m_propertyColumnDict = new Dictionary<BindingPropertyDescriptor, CalvitroDataGrid2.Column>();

    /// <summary>
    /// The constructor overwrites this default from the item type; setting the property afterwards
    /// still takes effect for rows created later.
    /// </summary>
    private bool m_caching = true;
    public bool Caching
    {
      get { return m_caching; }
      set { m_caching = value; }
    }
    protected IFilter<PropertyDescriptor> m_propertiesFilter;
    public IFilter<PropertyDescriptor> PropertiesFilter
    {
      get { return m_propertiesFilter; }
      set { m_propertiesFilter = value; }
    }
    protected IComparer<PropertyDescriptor> m_propertiesComparer;
    public IComparer<PropertyDescriptor> PropertiesComparer
    {
      get { return m_propertiesComparer; }
      set { m_propertiesComparer = value; }
    }
    private IPropertyTextReplacer m_propertyTextDisplacer;
    public IPropertyTextReplacer PropertyTextDisplacer
    {
      get { return m_propertyTextDisplacer; }
      set { m_propertyTextDisplacer = value; }
    }
    
    private IUIMethodContainerProvider m_methodContainerProvider;

    public IUIMethodContainerProvider MethodContainerProvider
    {
      get { return m_methodContainerProvider; }
      set { m_methodContainerProvider = value; }
    }

    protected IComparer<Object> m_comparer;
    public IComparer<Object> Comparer
    {
      get { return m_comparer; }
      set { m_comparer = value; }
    }
    protected IViewModelService m_viewModelService;
    public IViewModelService ViewModelService
    {
      get { return m_viewModelService; }
      set { m_viewModelService = value; }
    }
    private CalvitroDataGrid2.FormatScheme m_formatScheme;
    public CalvitroDataGrid2.FormatScheme FormatScheme
    {
      get { return m_formatScheme; }
      set { m_formatScheme = value; }
    }
    public Calvitro.CommandStacking.ICommandStackProvider CommandStackProvider { get; set; }

    /// <summary>
    /// Identifies a column's property together with the chain of proxy properties that leads from
    /// the row item to the object owning it; Parent is null for properties of the item itself.
    /// </summary>
    protected class BindingPropertyDescriptor
    {

      public readonly BindingPropertyDescriptor Parent;
      public readonly PropertyDescriptor Current;
      public BindingPropertyDescriptor(BindingPropertyDescriptor parent,PropertyDescriptor current)
      {
        Parent = parent;
        Current = current;
      }


      /// <summary>
      /// Parent and Current are compared by reference, so equal entries arise only when both
      /// descriptors are the same instances.
      /// </summary>
      public override bool Equals(object obj)
      {
        if(obj is BindingPropertyDescriptor)
        {
          var otherObj = obj as BindingPropertyDescriptor;
          return Current == otherObj.Current && Parent == otherObj.Parent;
        }
        return false;
      }

      /// <summary>
      /// Uses only Current, which is consistent with Equals because equal entries always share
      /// Current.
      /// </summary>
      public override int GetHashCode()
      {
        return Current.GetHashCode();
      }
    }


    /// <summary>
    /// Replace before Excecute to customise how cells bind; InitializeDataRow wraps the result with
    /// the command stack provider and optional caching.
    /// </summary>
    public BindCellDataHandler BindCellDataCallback { get; set; }


    public CalvitroDataGrid2CollectionBinder(System.Collections.IEnumerable collection,Type itemType)
    {
      m_collection = collection;
      m_itemType = itemType;

      // Caching is on only when items implement IChange or INotifyPropertyChanged; for other types
      // the default of true is turned off.
      m_caching = typeof(IChange).IsAssignableFrom(itemType) || typeof(INotifyPropertyChanged).IsAssignableFrom(itemType);

      BindCellDataCallback = BindCellDataStandard;
    }

    public void Excecute(CalvitroDataGrid2 dataGrid)
    {
      Excecute(dataGrid,(Action<PropertyDescriptor, CalvitroDataGrid2.Column>)null);
    }
    /// <summary>
    /// Throws on a second call, because columns, the dictionary and the service registration would
    /// otherwise be built twice.
    /// </summary>
    public virtual void Excecute(CalvitroDataGrid2 dataGrid, Action<PropertyDescriptor, CalvitroDataGrid2.Column> propertyColumnCallback)
    {
      if (m_isExecuted)
      {
        throw new Exception("CalvitroDataGrid2CollectionBinder is already executed");
      }
      m_isExecuted = true;

      m_dataGrid = dataGrid;
      // One binder per grid: any binder already registered on this grid is disposed before this
      // one takes its place.
      m_dataGrid.ServiceRegistry.GetService<CalvitroDataGrid2CollectionBinder>()?.Dispose();
      m_dataGrid.ServiceRegistry.Register<CalvitroDataGrid2CollectionBinder>(this);
      m_dataGrid.Disposed += DataGrid_Disposed;

      Type itemType;
      if(m_viewModelService != null)
      {
        itemType = m_viewModelService.ModelType;
      }
      else
      {
        itemType = m_itemType;
      }

      var properties = GetProperties(itemType, null, m_propertiesFilter);
      // List.Sort is not stable, so properties that compare equal may end up in any order.
      properties.Sort((x, y) => 
        {
          if (m_propertiesComparer != null)
            return m_propertiesComparer.Compare(x.Current, y.Current);
          else
            return ComparePropertiesStandard(x.Current, y.Current);
      });

      // Columns, rows and merges are cleared first, so the category row created below is always
      // row 0, which the merge calls rely on.
      m_dataGrid.Columns.Clear();
      m_dataGrid.Rows.Clear();
      m_dataGrid.MergeAreas.Clear();

      var formatScheme = m_formatScheme ?? new CalvitroDataGrid2.FormatScheme();

      CalvitroDataGrid2.Row categoryRow = null;
      CalvitroDataGrid2.Row displayNameRow = null;
      CalvitroDataGrid2.Row unitRow = null;

      int colIndexCategoryTo = 0;
      string lastCategory = string.Empty;
      foreach (var bindingPropDescr in properties)
      {
        // Equal descriptors get only one column.
        if (!m_propertyColumnDict.ContainsKey(bindingPropDescr))
        {
          var column = m_dataGrid.Columns.Add();
          if(bindingPropDescr.Current.IsReadOnly)
          {
            // A read-only reference-type property that still offers a UITypeEditor with an edit
            // style other than None keeps the default column format; every other read-only
            // property gets the read-only colours and flag.
            if (!bindingPropDescr.Current.PropertyType.IsValueType &&
                bindingPropDescr.Current.GetEditor(typeof(UITypeEditor)) is UITypeEditor editor &&
                editor.GetEditStyle() != UITypeEditorEditStyle.None)
            {

            }
            else
            {
              column.Format.Background = formatScheme.ReadOnlyBackground;
              column.Format.Foreground = formatScheme.ReadOnlyForeground;
              column.Format.ReadOnly = true;
            }
          }

          m_propertyColumnDict.Add(bindingPropDescr, column);

          // Consecutive columns with the same category share one label. When a new category
          // starts, the previous run is merged across row 0. Example: categories A, A, A, B:
          // adding B's column makes Count 4, so columns 0 to 2 (width 4 − 0 − 1 = 3) merge and the
          // run start moves to 3.
          if (m_showrowCategories)
          {
            if (categoryRow == null)
            {
              categoryRow = m_dataGrid.Rows.Add();
              categoryRow.Format.BorderBottom = CalvitroDataGrid2.Border.None;
              categoryRow.Format.BorderLeft = formatScheme.BorderThick;
            }


            // Order numbers are stripped only for display; sorting in ComparePropertiesStandard
            // uses the raw text.
            string categoryName = SortSuffixHelper.RemoveOrderNumber(bindingPropDescr.Current.Category);
            if (m_propertyTextDisplacer != null)
            {
              categoryName = SortSuffixHelper.RemoveOrderNumber(m_propertyTextDisplacer.GetPropertyCategoryName(bindingPropDescr.Current, categoryName));
            }
            // lastCategory starts empty, so a first category whose name is empty writes no label.
            if (lastCategory != categoryName)
            {
              lastCategory = categoryName;

              if (m_dataGrid.Columns.Count - 1 > colIndexCategoryTo)
              {
                m_dataGrid.MergeAreas.Add(0, colIndexCategoryTo, 1, (m_dataGrid.Columns.Count - colIndexCategoryTo - 1));
              }

              colIndexCategoryTo = m_dataGrid.Columns.Count - 1;

              if (FormatedTextHelper.HasFormation(categoryName))
              {
                var textBlock = FormatedTextHelper.GenerateFormatedTextblock(categoryName);
                textBlock.Margin = new System.Windows.Thickness(2, 0, 0, 0);
                textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
                m_dataGrid.Cells[categoryRow, column].ContentControl = textBlock;
              }
              else
              {
                m_dataGrid.Cells[categoryRow, column].Text = categoryName;
              }
              column.Format.BorderLeft = formatScheme.BorderThick;
            }
          }

          // The display-name row has the thick bottom border only when no unit row follows beneath
          // it.
          if (displayNameRow == null)
          {
            displayNameRow = m_dataGrid.Rows.Add();
            if (!m_showUnitRow)
            {
              displayNameRow.Format.BorderBottom = formatScheme.BorderThick;
            }
            else
            {
              displayNameRow.Format.BorderBottom = CalvitroDataGrid2.Border.None;
            }
          }
          string displayName = SortSuffixHelper.RemoveOrderNumber(bindingPropDescr.Current.DisplayName);
          if (m_propertyTextDisplacer != null)
          {
            displayName = SortSuffixHelper.RemoveOrderNumber(m_propertyTextDisplacer.GetPropertyDisplayName(bindingPropDescr.Current, displayName));
          }

          var cell = m_dataGrid.Cells[displayNameRow, column];
          SetHorizontalAlignment(cell, bindingPropDescr.Current);

          // Text with formatting markup becomes a wrapped TextBlock; it copies the cell's right or
          // centre alignment because a content control does not take the cell's Text alignment.
          if (FormatedTextHelper.HasFormation(displayName))
          {
            var textBlock = FormatedTextHelper.GenerateFormatedTextblock(displayName);
            textBlock.Margin = new System.Windows.Thickness(2, 0, 0, 0);
            textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
            cell.ContentControl = textBlock;
            if (cell.Format.Alignment == System.Windows.Media.AlignmentX.Right)
            {
              textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            else if (cell.Format.Alignment == System.Windows.Media.AlignmentX.Center)
            {
              textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
          }
          else
          {
            cell.Text = displayName;
          }

          if (m_showUnitRow && unitRow == null)
          {
            unitRow = m_dataGrid.Rows.Add();
            unitRow.Format.BorderBottom = formatScheme.BorderThick;
            unitRow.Format.Alignment = System.Windows.Media.AlignmentX.Center;
          }
          string unit = string.Empty;
          System.Collections.IEnumerable attributes = bindingPropDescr.Current.Attributes;
          if (m_propertyTextDisplacer != null)
          {
            attributes = m_propertyTextDisplacer.GetAttributes(bindingPropDescr.Current);
          }
          // If several IUnitNameAttribute entries are present, the last one wins; UnitName is
          // called with two nulls, so the unit does not depend on a component.
          foreach (var attribute in attributes)
          {
            if (attribute is IUnitNameAttribute)
              unit = (attribute as IUnitNameAttribute).UnitName(null, null);
          }
          // Units are shown in square brackets, e.g. "mm" becomes "[mm]". Properties without a
          // unit leave their unit cell empty.
          if (unitRow != null && !string.IsNullOrEmpty(unit))
          {
            cell = m_dataGrid.Cells[unitRow, column];
            SetHorizontalAlignment(cell, bindingPropDescr.Current);

            if (FormatedTextHelper.HasFormation(unit))
            {
              var textBlock = new System.Windows.Controls.TextBlock();
              textBlock.Inlines.Add(new System.Windows.Documents.Run("["));
              FormatedTextHelper.AppendFormatedInlines(textBlock, unit);
              textBlock.Inlines.Add(new System.Windows.Documents.Run("]"));
              cell.ContentControl = textBlock;

              if (cell.Format.Alignment == System.Windows.Media.AlignmentX.Right)
              {
                textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
              }
              else if (cell.Format.Alignment == System.Windows.Media.AlignmentX.Center)
              {
                textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
              }

            }
            else
            {
              cell.Text = "[" + unit + "]";
            }
          }

          // Lets the caller adjust each new column; it is called only for columns actually added,
          // in sorted order.
          propertyColumnCallback?.Invoke(bindingPropDescr.Current, column);
        }
      }
      // Every row present now is a header row, so the data rows start here.
      m_dataStartRowIndex = m_dataGrid.Rows.Count;

      if (m_dataGrid.Columns.Count > 0)
      {
        m_dataGrid.Columns[0].Format.BorderLeft = formatScheme.BorderThick;
        m_dataGrid.Columns[m_dataGrid.Columns.Count - 1].Format.BorderRight = formatScheme.BorderThick;
        // Closes the last category run, which the loop never merges; its width counts the final
        // column too. Example: run start 3 with Count 5 merges columns 3 and 4.
        if (m_showrowCategories && m_dataGrid.Columns.Count - 1 > colIndexCategoryTo)
        {
          m_dataGrid.MergeAreas.Add(0, colIndexCategoryTo, 1, m_dataGrid.Columns.Count - colIndexCategoryTo);
          categoryRow.Cells[colIndexCategoryTo].Format.BorderRight = formatScheme.BorderThick;
        }

        m_dataGrid.Columns[0].Format.BorderLeft = CalvitroDataGrid2.Border.None;
      }

      // Header rows are styled after all columns exist, so the format reaches every header cell.
      if (categoryRow != null) InitializeHeaderRow(categoryRow, formatScheme);
      if (displayNameRow != null) InitializeHeaderRow(displayNameRow, formatScheme);
      if (unitRow != null) InitializeHeaderRow(unitRow, formatScheme);

      // The header rows become fixed rows, and the same count goes to
      // AllowUserToResizeColumnsUntilRows; no column is fixed.
      m_dataGrid.AllowUserToResizeColumnsUntilRows = m_dataGrid.Rows.FixedCount = m_dataGrid.Rows.Count;
      m_dataGrid.AllowUserToResizeRowsUntilColumns = m_dataGrid.Columns.FixedCount = 0;

      // Items are copied so the optional Comparer can order the rows without touching the source
      // collection.
      var bindingObjects = new List<object>();
      foreach(var item in m_collection)
      {
        bindingObjects.Add(item);
      }
      if(m_comparer != null)
      {
        bindingObjects.Sort(m_comparer);
      }
      foreach (var bindingObject in bindingObjects)
      {
        var row = m_dataGrid.Rows.Add();
        InitializeDataRow(bindingObject, row);
      }
    }

    /// <summary>
    /// Right-aligns cells of numeric properties when SetHorizontalAlignmentOption is on; otherwise
    /// the cell's alignment is left unchanged.
    /// </summary>
    private void SetHorizontalAlignment(CalvitroDataGrid2.Cell cell, PropertyDescriptor propDescr)
    {
      if (SetHorizontalAlignmentOption && propDescr.PropertyType.IsNumeric())
      {
        cell.Format.Alignment = System.Windows.Media.AlignmentX.Right;
      }
    }

    protected void DataGrid_Disposed(object sender)
    {
      Dispose();
    }

    /// <summary>
    /// Recursively collects the properties that become columns. A property passes if it is
    /// browsable (no filter) or if the filter accepts it. Properties marked with an active
    /// UIPropertyProxyAttribute are not shown themselves; the properties of their type are
    /// collected instead, with this property as their Parent.
    /// </summary>
    protected static List< BindingPropertyDescriptor> GetProperties(Type type,BindingPropertyDescriptor parentDescriptor, IFilter<PropertyDescriptor> propertiesFilter)
    {
      var result = new List<BindingPropertyDescriptor>();
      foreach (PropertyDescriptor propDescr in TypeDescriptor.GetProperties(type))
      {
        if ((propertiesFilter == null && propDescr.IsBrowsable)
            || (propertiesFilter != null && propertiesFilter.Accept(propDescr)))
        {
          UIPropertyProxyAttribute proxyAttribute = null;
          UIPropertyProxyFilterAttribute proxyFilterAttribute = null;
          foreach (var attribute in propDescr.Attributes)
          {
            if (attribute is UIPropertyProxyAttribute)
              proxyAttribute = attribute as UIPropertyProxyAttribute;
            if (attribute is UIPropertyProxyFilterAttribute)
              proxyFilterAttribute = attribute as UIPropertyProxyFilterAttribute;
          }
          if (proxyAttribute != null &&
            proxyAttribute.UseProxy)
          {
            // The proxy's own filter type, if it can be created as a filter, is combined with the
            // current filter; otherwise the current filter is passed down unchanged.
            var proxyPropertiesFilter = propertiesFilter;
            if (proxyFilterAttribute != null && proxyFilterAttribute.FilterType != null)
            {
              var dynPropertiesFilter = Activator.CreateInstance(proxyFilterAttribute.FilterType) as IFilter<PropertyDescriptor>;
              if (dynPropertiesFilter != null)
              {
                if (proxyPropertiesFilter != null)
                {
                  proxyPropertiesFilter = new FilterMulti<PropertyDescriptor>(0,proxyPropertiesFilter,dynPropertiesFilter);
                }
                else
                {
                  proxyPropertiesFilter = dynPropertiesFilter;
                }
              }
            }
            var proxyDescriptors = GetProperties(propDescr.PropertyType, new BindingPropertyDescriptor(parentDescriptor, propDescr), proxyPropertiesFilter);
            foreach (var proxyPropDescr in proxyDescriptors)
            {
              // Each nested property is wrapped so the proxy attribute's read-only flag, category
              // and prefix/suffix apply; with nested proxies, the outer level wraps the inner
              // wrapper again.
              var gridPropertyDescr = new CalvitroDataGrid2CollectionBinder.BindingPropertyDescriptor(proxyPropDescr.Parent,new GridProxyPropertyDescriptor(proxyPropDescr.Current, proxyAttribute.ReadOnly, proxyAttribute.Category, proxyAttribute.Präfix, proxyAttribute.Suffix));
              result.Add(gridPropertyDescr);
            }
          }
          else
          {
            result.Add(new BindingPropertyDescriptor(parentDescriptor, propDescr));
          }
        }
      }
      // TypeDescriptor returns only the properties declared on the interface itself, so inherited
      // interfaces are walked too. A property whose Name is already collected is skipped, so the
      // first definition wins.
      if (type.IsInterface)
      {
        foreach (var childType in type.GetInterfaces())
        {
          if (childType != type)
          {
            foreach (var propDescr in GetProperties(childType, parentDescriptor, propertiesFilter))
            {
              bool found = false;
              foreach (var resultPropDescr in result)
              {
                if (resultPropDescr.Current.Name == propDescr.Current.Name)
                {
                  found = true;
                  break;
                }
              }

              if (!found)
              {
                result.Add(propDescr);
              }
            }
          }
        }
      }

      return result;
    }
    /// <summary>
    /// Header rows get the scheme's header colours and are read-only, so headers cannot be edited.
    /// </summary>
    public static void InitializeHeaderRow(CalvitroDataGrid2.Row rowHeader, CalvitroDataGrid2.FormatScheme formatScheme)
    {
      rowHeader.Format.Background = formatScheme.HeaderBackground;
      rowHeader.Format.Foreground = formatScheme.HeaderForeground;
      rowHeader.Format.ReadOnly = true;
      rowHeader.Format.ShrinkToFit = true;
    }

    protected bool m_isExecuted = false;
    /// <summary>
    /// Binds every column's cell in one data row. The row's Tag keeps the original item, while
    /// bindings use the view model when a service is set. A cell whose owning object resolves to
    /// null (a null proxy value along the chain) gets no databinder.
    /// </summary>
    protected void InitializeDataRow(Object item, CalvitroDataGrid2.Row row)
    {
      row.Tag = item;
      object mappedObject = item;
      if (m_viewModelService != null)
      {
        mappedObject = m_viewModelService.GetViewModel(item);
      }

      foreach (var bindingPropDescr in m_propertyColumnDict)
      {
        Object mappedComponent = GetComponent(mappedObject, bindingPropDescr.Key);
        if (mappedComponent != null)
        {
          var cell = m_dataGrid.Cells[row, bindingPropDescr.Value];
          // The command stack wrapper is applied first and caching goes around it, so caching is
          // the outermost wrapper.
          var databinder = Databinder.WithCommandStackProvider(BindCellDataCallback(bindingPropDescr.Key.Current, mappedComponent, cell),this.CommandStackProvider);
          if (m_caching)
          {
            databinder = Databinder.WithCaching(databinder,true);
          }
          cell.Databinder = databinder;
          if (m_setHorizontalAlignment)
          {
            SetHorizontalAlignment(cell, bindingPropDescr.Key.Current);
          }
        }
      }
      // A method container comes from the object itself, or else from MethodContainerProvider.
      IUIMethodContainer uiMethodContainer = mappedObject as IUIMethodContainer;
      if (uiMethodContainer == null && m_methodContainerProvider != null)
      {
        uiMethodContainer = m_methodContainerProvider.GetContainer(mappedObject);
      }
      if(uiMethodContainer != null)
      {
        var methodAdapters = uiMethodContainer.UIMethods();
        if (methodAdapters != null && methodAdapters.Any())
        {
        }
      }
      
      RowChange?.Invoke(this,new CalvitroDataGrid2.Row[] { row });
    }

    /// <summary>
    /// Default cell binding: binds the cell directly to the property value of the component.
    /// </summary>
    public static IDatabinder BindCellDataStandard(PropertyDescriptor propertyDescr, Object component, CalvitroDataGrid2.Cell cell)
    {
      return Databinder.FromProperty(component, propertyDescr);
    }
    /// <summary>
    /// Follows the Parent chain from the row object down to the object that owns the property.
    /// Example: for a column Street whose parent is Address, with no further parent, the result is
    /// Address.GetValue(item). Null at any step yields null.
    /// </summary>
    private Object GetComponent(Object bindingItem,BindingPropertyDescriptor bindingPropertyDescriptor)
    {
      if(bindingPropertyDescriptor.Parent != null)
      {
        var parentComponent = GetComponent(bindingItem, bindingPropertyDescriptor.Parent);
        if(parentComponent != null)
        return bindingPropertyDescriptor.Parent.Current.GetValue(parentComponent);
        return null;
      }
      return bindingItem;
    }

    /// <summary>
    /// Null descriptors sort last. Others are ordered by category, then by display name, both after
    /// the text replacer and compared by CompareTextWithSuffix, so any order-number suffixes are
    /// still part of the compared text.
    /// </summary>
    protected int ComparePropertiesStandard(PropertyDescriptor x, PropertyDescriptor y)
    {
      if (x == null && y == null)
      {
        return 0; // Both x and y are null.
      }
      else
      {
        if (y == null)
        {
          return -1;
        }
        else
        {
          if (x == null)
          {
            return 1;
          }
          else
          {
            string categoryX = x.Category;
            string categoryY = y.Category;
            if (m_propertyTextDisplacer != null)
            {
              categoryX = m_propertyTextDisplacer.GetPropertyCategoryName(x, categoryX);
              categoryY = m_propertyTextDisplacer.GetPropertyCategoryName(y, categoryY);
            }
            var catRes = SortSuffixHelper.CompareTextWithSuffix(categoryX, categoryY);
            if (catRes != 0)
            {
              return catRes;
            }

            string nameX = x.DisplayName;
            string nameY = y.DisplayName;
            if (m_propertyTextDisplacer != null)
            {
              nameX = m_propertyTextDisplacer.GetPropertyDisplayName(x, nameX);
              nameY = m_propertyTextDisplacer.GetPropertyDisplayName(y, nameY);
            }
            return SortSuffixHelper.CompareTextWithSuffix(nameX, nameY);
          }
        }
      }
    }
    #region GridProxyPropertyDescriptor

    /// <summary>
    /// Wraps a property reached through a proxy and passes every call through to the inner
    /// descriptor. It changes only read-only state, category and display name, as set by the proxy
    /// attribute.
    /// </summary>
    private class GridProxyPropertyDescriptor : PropertyDescriptor
    {
      private readonly PropertyDescriptor m_innerDescriptor;
      private readonly bool m_readOnly;
      private string m_category;
      private string m_präfix;
      private string m_suffix;

      public GridProxyPropertyDescriptor(PropertyDescriptor innerDescriptor,
        bool readOnly, string category, string präfix, string suffix)
        : base(innerDescriptor)
      {
        m_innerDescriptor = innerDescriptor;
        m_readOnly = readOnly;
        m_category = category;
        m_präfix = präfix;
        m_suffix = suffix;
      }

      // Methods
      public override bool CanResetValue(object component)
      {
        return m_innerDescriptor.CanResetValue(component);
      }

      public override Type ComponentType
      {
        get { return m_innerDescriptor.ComponentType; }
      }

      public override object GetValue(object component)
      {
        return m_innerDescriptor.GetValue(component);
      }

      public override bool IsReadOnly
      {
        // The proxy can make an editable property read-only but cannot make a read-only one
        // editable.
        get { return m_readOnly || m_innerDescriptor.IsReadOnly; }
      }

      public override Type PropertyType
      {
        get { return m_innerDescriptor.PropertyType; }
      }

      public override void ResetValue(object component)
      {
        m_innerDescriptor.ResetValue(component);
      }

      public override void SetValue(object component, object value)
      {
        m_innerDescriptor.SetValue(component, value);
      }

      public override bool ShouldSerializeValue(object component)
      {
        return m_innerDescriptor.ShouldSerializeValue(component);
      }
      public override string Category
      {
        get
        {
          // An empty or null proxy category keeps the inner property's own category.
          if (string.IsNullOrEmpty(m_category))
            return m_innerDescriptor.Category;
          return m_category;
        }
      }

      public override string DisplayName
      {
        get
        {
          // Prefix and suffix are concatenated as given; a null on either side adds nothing.
          return m_präfix + m_innerDescriptor.DisplayName + m_suffix;
        }
      }

      public override void AddValueChanged(object component, EventHandler handler)
      {
        m_innerDescriptor.AddValueChanged(component, handler);
      }

      /// <summary>
      /// Returns the inner attributes, so unit attributes and editors of the nested property still
      /// apply to the proxy column.
      /// </summary>
      public override AttributeCollection Attributes
      {
        get
        {
          return m_innerDescriptor.Attributes;
        }
      }

      public override TypeConverter Converter
      {
        get
        {
          return m_innerDescriptor.Converter;
        }
      }

      public override string Description
      {
        get
        {
          return m_innerDescriptor.Description;
        }
      }

      public override bool DesignTimeOnly
      {
        get
        {
          return m_innerDescriptor.DesignTimeOnly;
        }
      }

      public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
      {
        return m_innerDescriptor.GetChildProperties(instance, filter);
      }

      public override object GetEditor(Type editorBaseType)
      {
        return m_innerDescriptor.GetEditor(editorBaseType);
      }

      public override bool IsBrowsable
      {
        get
        {
          return m_innerDescriptor.IsBrowsable;
        }
      }

      public override bool IsLocalizable
      {
        get
        {
          return m_innerDescriptor.IsLocalizable;
        }
      }

      public override string Name
      {
        get
        {
          return m_innerDescriptor.Name;
        }
      }

      public override void RemoveValueChanged(object component, EventHandler handler)
      {
        m_innerDescriptor.RemoveValueChanged(component, handler);
      }

      public override bool SupportsChangeEvents
      {
        get
        {
          return m_innerDescriptor.SupportsChangeEvents;
        }
      }

    }

    #endregion //GridProxyPropertyDescriptor




    /// <summary>
    /// Disposes registered disposables and a disposable view model service, then detaches from the
    /// grid's Disposed event so the grid no longer calls back into this binder.
    /// </summary>
    public virtual void Dispose()
    {
      foreach(var disposable in m_disposeList)
      {
        disposable.Dispose();
      }
      m_disposeList.Clear();
      if(m_viewModelService  is IDisposable)
      {
        (m_viewModelService as IDisposable).Dispose();
      }
      if (m_dataGrid != null) m_dataGrid.Disposed -= DataGrid_Disposed;
    }
  }
}
