/*
 * An editable tab header whose template must provide a TextBox part named by PartTabHeader, which
 * is handed to the base class. It reports itself to UI automation as a tab item and applies no
 * text validation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Dravevio.LogicController.Gui.Controls
{
    [TemplatePart(Name = PartTabHeader, Type = typeof(TextBox))]
    public class EditableTabHeaderControl : EditableControlBase
    {
        public EditableTabHeaderControl()
            : base(PartTabHeader)
        {
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (Parent != null)
                return new TabItemAutomationPeer(this, new TabControlAutomationPeer(Parent as TabControl));

            return base.OnCreateAutomationPeer();
        }

        public override IEnumerable<ValidationRule> TextBoxValidationRules
        {
            // An empty iterator: no validation rules are returned, so the header accepts any text.
            get { yield break; }
        }
    }
}
