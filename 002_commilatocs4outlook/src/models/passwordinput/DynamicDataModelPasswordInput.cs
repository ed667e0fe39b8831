/*
 * Holds the state of a password entry view as bindable properties: a server-generated password and
 * a set of boolean flags. Every setter stores the new value and then calls the inherited
 * OnPropertyChanged with the property's own name, so bound controls can refresh. Setters don't
 * compare with the old value, so assigning the same value notifies again. Each flag is its own
 * field, and nothing here keeps the state flags or the strength flags exclusive of one another, so
 * callers must clear the old flag when they set a new one.
 */
namespace com.milato.cs4outlook.models.passwordinput
{
    public class DynamicDataModelPasswordInput : ModelBase
    {
        /// <summary>
        /// Backing field for the generated password text; it stays null until a caller assigns it.
        /// </summary>
        private string _serverGeneratedPassword;
        public string ServerGeneratedPassword
        {
            get { return this._serverGeneratedPassword; }
            set
            {
                this._serverGeneratedPassword = value;
                // The literal passed here must stay equal to the property name, since the
                // notification carries only this string; renaming the property without it leaves
                // bindings stale.
                OnPropertyChanged("ServerGeneratedPassword");
            }
        }

        private bool _passwordFulfillRequirements;
        public bool PasswordFulfillRequirements
        {
            get { return this._passwordFulfillRequirements; }
            set
            {
                this._passwordFulfillRequirements = value;
                OnPropertyChanged("PasswordFulfillRequirements");
            }
        }

        private bool _passwordsEqual;
        public bool PasswordsEqual
        {
            get { return this._passwordsEqual; }
            set
            {
                this._passwordsEqual = value;
                OnPropertyChanged("PasswordsEqual");
            }
        }

        /// <summary>
        /// The three PasswordState flags describe which password source is active: none, generated,
        /// or the user's own.
        /// </summary>
        private bool _passwordStateNoPassword;
        public bool PasswordStateNoPassword
        {
            get { return this._passwordStateNoPassword; }
            set
            {
                this._passwordStateNoPassword = value;
                OnPropertyChanged("PasswordStateNoPassword");
            }
        }

        private bool _passwordStateGeneratedPassword;
        public bool PasswordStateGeneratedPassword
        {
            get { return this._passwordStateGeneratedPassword; }
            set
            {
                this._passwordStateGeneratedPassword = value;
                OnPropertyChanged("PasswordStateGeneratedPassword");
            }
        }


        private bool _passwordStateOwnPassword;
        public bool PasswordStateOwnPassword
        {
            get { return this._passwordStateOwnPassword; }
            set
            {
                this._passwordStateOwnPassword = value;
                OnPropertyChanged("PasswordStateOwnPassword");
            }
        }

        /// <summary>
        /// Switches the strength display as a whole, independent of which strength flag below is
        /// set.
        /// </summary>
        private bool _showPasswordIndicator;
        public bool ShowPasswordIndicator
        {
            get { return this._showPasswordIndicator; }
            set
            {
                this._showPasswordIndicator = value;
                OnPropertyChanged("ShowPasswordIndicator");
            }
        }

        /// <summary>
        /// The five PasswordIndicator flags, from very weak to very good, each mark one strength
        /// level; a caller that shows one level should clear the other four.
        /// </summary>
        private bool _passwordIndicatorVeryWeak;
        public bool PasswordIndicatorVeryWeak
        {
            get { return this._passwordIndicatorVeryWeak; }
            set
            {
                this._passwordIndicatorVeryWeak = value;
                OnPropertyChanged("PasswordIndicatorVeryWeak");
            }
        }

        private bool _passwordIndicatorWeak;
        public bool PasswordIndicatorWeak
        {
            get { return this._passwordIndicatorWeak; }
            set
            {
                this._passwordIndicatorWeak = value;
                OnPropertyChanged("PasswordIndicatorWeak");
            }
        }

        private bool _passwordIndicatorSufficient;
        public bool PasswordIndicatorSufficient
        {
            get { return this._passwordIndicatorSufficient; }
            set
            {
                this._passwordIndicatorSufficient = value;
                OnPropertyChanged("PasswordIndicatorSufficient");
            }
        }

        private bool _passwordIndicatorGood;
        public bool PasswordIndicatorGood
        {
            get { return this._passwordIndicatorGood; }
            set
            {
                this._passwordIndicatorGood = value;
                OnPropertyChanged("PasswordIndicatorGood");
            }
        }

        private bool _passwordIndicatorVeryGood;
        public bool PasswordIndicatorVeryGood
        {
            get { return this._passwordIndicatorVeryGood; }
            set
            {
                this._passwordIndicatorVeryGood = value;
                OnPropertyChanged("PasswordIndicatorVeryGood");
            }
        }

    }
}
