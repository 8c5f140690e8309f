/*
 * Builds the HTML for a group of checkboxes as an unordered list with one list item per option,
 * each holding an input followed by a span with its label. Two overloads adapt their inputs and
 * pass them on to the overload that takes HTML attributes, which does all the rendering. Every
 * checkbox gets the same name, so a form post sends all checked values under that one key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using PSAdmin.Core.UI;

namespace PSAdmin.Web
{
    /// <summary>
    /// 从一个支持HTML编码的正交的复选框列表获得'多选'
    /// </summary>
    public static class CheckBoxListExtensions
    {
        /// <summary>
        /// 生成一个正交的复选框列表
        /// </summary>
        /// <typeparam name="TValue">值类型</typeparam>
        /// <param name="helper">控件类</param>
        /// <param name="name">控件name</param>
        /// <param name="items">复选框列表</param>
        /// <param name="selectedValues">选中项列表</param>
        /// <returns>正交复选框列表</returns>
        public static MvcHtmlString CheckBoxList<TValue>(this HtmlHelper helper, string name,
                                                         IEnumerable<KeyValuePair<string, TValue>> items,
                                                         IEnumerable<TValue> selectedValues)
        {
            // Deferred projection that runs when the rendering overload enumerates it. An item is
            // checked when its value appears in selectedValues under default equality. A null
            // selectedValues leaves every box unchecked.
            var listItems = items.Select(i => new CheckBoxListItem<TValue>
            {
                Text = i.Key,
                Value = i.Value,
                Selected = selectedValues != null && selectedValues.Contains(i.Value)
            });

            return helper.CheckBoxList(name, listItems);
        }

        /// <summary>
        /// 生成一个正交的复选框列表
        /// </summary>
        /// <typeparam name="TValue">值类型</typeparam>
        /// <param name="helper">控件类</param>
        /// <param name="name">控件name</param>
        /// <param name="checkboxListItems">复选框列表</param>
        /// <returns>返回一个正交复选框列表</returns>
        public static MvcHtmlString CheckBoxList<TValue>(this HtmlHelper helper, string name,
                                                            IEnumerable<CheckBoxListItem<TValue>> checkboxListItems)
        {
            // Null attributes means each input carries only type, name, value and, when selected,
            // checked.
            return helper.CheckBoxList(name, checkboxListItems, null);
        }

        /// <summary>
        /// 生成一个正交的复选框列表
        /// </summary>
        /// <typeparam name="TValue">值类型</typeparam>
        /// <param name="helper">控件类</param>
        /// <param name="name">控件name</param>
        /// <param name="checkBoxListItems">复选框列表</param>
        /// <param name="htmlAttributes">客户端属性</param>
        /// <returns>返回一个正交复选框列表</returns>
        public static MvcHtmlString CheckBoxList<TValue>(this HtmlHelper helper, string name, IEnumerable<CheckBoxListItem<TValue>> checkBoxListItems,
            IDictionary<string, object> htmlAttributes)
        {
            // With no items the result is an empty "<ul></ul>".
            var unOrderedList = new TagBuilder("ul");

            foreach (var item in checkBoxListItems)
            {
                var listItem = new TagBuilder("li");
                var span = new TagBuilder("span");
                var checkBox = new TagBuilder("input");

                checkBox.MergeAttribute("type", "checkbox");
                checkBox.MergeAttribute("name", name);
                // Value must be non-null, because ToString is called on it directly.
                checkBox.MergeAttribute("value", item.Value.ToString());

                if (item.Selected)
                    checkBox.MergeAttribute("checked", "checked");

                if (htmlAttributes != null)
                    checkBox.MergeAttributes(htmlAttributes, true);

                listItem.InnerHtml = checkBox.ToString(TagRenderMode.SelfClosing);

                // SetInnerText HTML-encodes the label; the input markup is built by TagBuilder and
                // is not encoded a second time.
                span.SetInnerText(item.Text);

                listItem.InnerHtml += span.ToString();

                // Items are appended in the order the sequence yields them.
                unOrderedList.InnerHtml += listItem.ToString();
            }

            return MvcHtmlString.Create(unOrderedList.ToString());
        }
    }
}
