/*
 * Plain container for license fields, exposed through matching properties. There is no validation
 * and no logic: each setter stores its value as given, and each getter returns it unchanged. Every
 * field keeps its default (null, false or 0) until set, except the version, which starts at 1.
 */
using App.Windows;

public sealed class LicenseInfo2
{
    #region Private Fields

    private string _licenseKey;

    /// <summary>
    /// Uses LicenseManager's LICENSE_TYPE_ENUM, so these values follow that enum.
    /// </summary>
    private LicenseManager.LICENSE_TYPE_ENUM _licenseType;

    private int _daysInTrial;

    private bool _IsSubscriptions;

    private bool _IsPerpertual;

    private bool _IsBusinessEdition;

    private string _LicenseEmail;

    private string _LicenseCompany;

    private string _BusinessId;

    private string _FingerPrint;

    /// <summary>
    /// Defaults to 1, so a newly created object reports LicenseVersion 1 even if nothing sets it.
    /// </summary>
    private int _version = 1;

    /// <summary>
    /// Stored and returned only as a double. No conversion to a date happens in this class.
    /// </summary>
    private double _date;

    #endregion Private Fields

    #region Public Constructors

    public LicenseInfo2()
    {
    }

    #endregion Public Constructors

    #region Public Properties

    public string licenseKey
    {
        get
        {
            return _licenseKey;
        }
        set
        {
            this._licenseKey = value;
        }
    }

    public LicenseManager.LICENSE_TYPE_ENUM licenseType
    {
        get
        {
            return _licenseType;
        }
        set
        {
            this._licenseType = value;
        }
    }

    public int daysInTrial
    {
        get
        {
            return _daysInTrial;
        }
        set
        {
            this._daysInTrial = value;
        }
    }

    /// <summary>
    /// Backed by _IsSubscriptions: the property name and the field name differ by one letter.
    /// </summary>
    public bool IsSubscription
    {
        get
        {
            return _IsSubscriptions;
        }
        set
        {
            this._IsSubscriptions = value;
        }
    }

    public bool IsPerpertual
    {
        get
        {
            return _IsPerpertual;
        }
        set
        {
            this._IsPerpertual = value;
        }
    }

    public bool IsBusinessEdition
    {
        get
        {
            return _IsBusinessEdition;
        }
        set
        {
            this._IsBusinessEdition = value;
        }
    }

    public string LicenseEmail
    {
        get
        {
            return _LicenseEmail;
        }
        set
        {
            _LicenseEmail = value;
        }
    }

    public string LicenseCompany
    {
        get
        {
            return _LicenseCompany;
        }
        set
        {
            _LicenseCompany = value;
        }
    }

    public string BusinessId
    {
        get
        {
            return _BusinessId;
        }
        set
        {
            _BusinessId = value;
        }
    }

    public string FingerPrint
    {
        get
        {
            return _FingerPrint;
        }
        set
        {
            _FingerPrint = value;
        }
    }

    /// <summary>
    /// Exposes _version. The property is named LicenseVersion, not version.
    /// </summary>
    public int LicenseVersion
    {
        get
        {
            return _version;
        }
        set
        {
            _version = value;
        }
    }

    /// <summary>
    /// Exposes _date as LicenseDate, unchanged.
    /// </summary>
    public double LicenseDate
    {
        get
        {
            return _date;
        }
        set
        {
            _date = value;
        }
    }

    #endregion Public Properties
}
