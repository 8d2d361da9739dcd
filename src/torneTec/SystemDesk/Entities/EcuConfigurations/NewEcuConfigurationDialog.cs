/*
 * Lets the user choose between an empty ECU configuration and one of the given default
 * configurations, and reports that choice through SelectedConfiguration, which is null for an
 * empty configuration. The two radio buttons enable or disable the combo box and description box,
 * and picking a combo entry shows its description. The constructor must call InitializeComponent
 * before touching any control.
 */
using System;
using System.Windows.Forms;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.DialogFoundation.DialogBase;

namespace torneTec.SystemDesk.Entities.EcuConfigurations
{
    public partial class NewEcuConfigurationDialog : GenericDialog
    {
        #region Constructor
        /// <summary>
        /// This is the simple constructor, which initializes
        /// the properties and creates the GUI.
        /// </summary>
        public NewEcuConfigurationDialog(IEcuDefaultConfiguration[] defaultConfigs)
        {

            InitializeComponent();

            // Setting Checked here raises the CheckedChanged handler, so the combo box and
            // description start out disabled.
            radioButtonEmptyConfig.Checked = true;
            radioButtonPredefinedConfig.Checked = false;

            // With a null or empty array the combo stays empty, so SelectedConfiguration returns
            // null even when the predefined option is checked.
            if (defaultConfigs != null && defaultConfigs.Length > 0)
            {
                comboBoxConfig.Items.AddRange(defaultConfigs);
                // Selecting index 0 raises SelectedIndexChanged, which fills the description with
                // the first entry's text.
                comboBoxConfig.SelectedIndex = 0;
            }
        }

        private void createEmptyEcuConfigurationCheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on both buttons when one of them is checked, so only the newly
            // checked one acts.
            if ((sender as RadioButton).Checked)
            {
                comboBoxConfig.Enabled = false;
                textBoxDescription.Enabled = false;
            }
        }

        private void createPreDefinedEcuConfigurationCheckedChanged(object sender, EventArgs e)
        {
            if ((sender as RadioButton).Checked)
            {
                comboBoxConfig.Enabled = true;
                textBoxDescription.Enabled = true;
            }
        }

        #endregion

        #region Event Handlers - Properties

        /// <summary>
        /// This is the getter for the selected configuration.
        /// </summary>
        /// <value>The selected ECU configuration value.</value>
        public IEcuDefaultConfiguration SelectedConfiguration
        {
            get
            {
                if (radioButtonPredefinedConfig.Checked)
                    return comboBoxConfig.SelectedItem as IEcuDefaultConfiguration;
                else
                    return null;
            }
        }

        #endregion

        #region Event Handlers - Methods

        public override void OnButtonHelpClicked(object sender, EventArgs e)
        {
            IHelpContext helpContext;
            helpContext = HelpManager.CreateHelpContext(101, 1030, 122);
            if (helpContext != null)
                helpContext.Show();
        }

        #endregion

        #region ComboBox Event Handlers - Methods
        /// <summary>
        /// This function creates the event for showing the description associated with each
        /// ECU configuration item selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxConfig_SelectedIndexChanged(object sender, EventArgs e)
        {
            // If the selected item is not an IEcuDefaultConfiguration, the previous description
            // text stays.
            IEcuDefaultConfiguration config = (sender as ComboBox).SelectedItem as IEcuDefaultConfiguration;
            if (config != null)
            {
                textBoxDescription.Text = config.Description;        
            }
        }

        #endregion
    }
}
