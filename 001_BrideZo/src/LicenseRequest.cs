/*
 * Plain container for the fields of a license request: email address, machine name, order number
 * and edition. The edition uses LicenseManager's LICENSE_TYPE_ENUM. Setters store values without
 * validation. Fields left unset stay null, or at the enum's default for the edition.
 */
using App.Windows;

public sealed class LicenseRequest
{
    #region Private Fields

    private string _EmailAddress;

    private string _MachineName;

    private string _OrderNumber;

    /// <summary>
    /// Exposed as the Edition property.
    /// </summary>
    private LicenseManager.LICENSE_TYPE_ENUM _edition;

    #endregion Private Fields

    #region Public Constructors

    public LicenseRequest()
    {
    }

    #endregion Public Constructors

    #region Public Properties

    public string EmailAddress
    {
        get
        {
            return _EmailAddress;
        }
        set
        {
            _EmailAddress = value;
        }
    }

    public string MachineName
    {
        get
        {
            return _MachineName;
        }
        set
        {
            _MachineName = value;
        }
    }

    public string OrderNumber
    {
        get
        {
            return _OrderNumber;
        }
        set
        {
            _OrderNumber = value;
        }
    }

    public LicenseManager.LICENSE_TYPE_ENUM Edition
    {
        get
        {
            return _edition;
        }
        set
        {
            _edition = value;
        }
    }

    #endregion Public Properties
}
