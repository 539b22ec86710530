using System;
using System.Text;

namespace PopulateMSI
{
  public class LicenseKey
  {
  //========================= Class Constants ===========================

  #region Class Constants

  //         Other constants are declared in the Class Variables region.
      
  private const string CharSet1 = "GHDUYI4HYF7SKFR9CT85MNGTINEF";

  private const string CharSet2 = "LDKI95NFH840FJIE86GELKGT960G";

  private const string CharSet3 = "RGF6N2KJSX95CVWB3M7PQH4DZL8T";

  private const string CharSet4 = "D9E8RFJFR30TKTIRI96GKJEJGITR";

  private const string CharSet5 = "S834FHFEVER05GLAD8FW7G42JH2J";

  #endregion Class Constants



  //========================= Class Variables ===========================

  #region Class Variables

  /// <summary>
  /// A <c>StringBuilder</c> containing the character set for use in the class.
  /// </summary>
  protected static StringBuilder CharSet = new StringBuilder("RGF6N2KJSX95CVWB3M7PQH4DZL8T");

  /// <summary>
  /// The length of a decimal license key.
  /// </summary>
  protected static int KeyLength = 7;

  /// <summary>
  /// Used to detemine the number of days for an evaluation key.
  /// </summary>
  private static int NumEvaluationDays = 30;

  #endregion  Class Variables



  //*********************** Instance Functions **************************

  //======================= Constructor(s) ==============================

  #region Constructor(s)

      /// <summary>
      /// LicenseKey() - Class constructor
      /// </summary>
      /// 
  public LicenseKey()
  {
  }
  #endregion Constructor(s)



  //========================= Class Functions ===========================

  #region Class Functions

  /// <summary>
  /// License key validity return structure.
  /// </summary>
  /// <remarks>Requires fields:
  /// Valid as bool
  /// IsEvalLicKey as bool
  /// EvalDaysRemaining as int
  /// </remarks>
  public struct LicenseKeyStruct
  {
    public bool Valid;
    public bool IsEvalLicKey;
    public int EvalDaysRemaining;
  }


  #region Protected Functions

  /// <summary>
  /// GetCharValue() - Takes an input character and returns its value from the character set.
  /// </summary>
  /// <param name="c"></param>
  /// <returns>integer value of char in character set string</returns>
  protected static int GetCharValue(char c)
  {
    // Returns -1 for a character outside CharSet, so such a character gives a negative digit.
    return CharSet.ToString().IndexOf(c);
  }
  /// <summary>
  /// Power() - Raises a number to a power.  Implemented due to lack of the Pow function on the
  /// target .NET CF platform.
  /// </summary>
  /// <param name="Base">Base of the number to be raised.</param>
  /// <param name="Exp">Exponent to which the number is raised.</param>
  /// <returns> int result, base</returns>
  protected static int Power(int Base, int Exp)
  {
    if (Exp == 0)
    {
      return 1;
    }
    else if (Exp == 1)
    {
      return Base;
    }
    else
    {
      int PowerResult = Base;
      for (int i = 1; i < Exp; i++)
        PowerResult = PowerResult * Base;

      return PowerResult;
    }
  }
  /// <summary>
  /// KeyToDecimal() - Takes an 7-character key as input and returns its decimal equivalent..
  /// </summary>
  /// <param name="Key">StringBuilder containing the 7-character key.</param>
  /// <returns>int result, decimal equivalent of the input string.</returns>
  protected static int KeyToDecimal(StringBuilder Key)
  {
    int Result = 0;
    for (int i = KeyLength - 1; i > -1; i--)
    {
      // The key is read as a base-28 number with index 0 as the least significant digit. For
      // example, a key starting with characters of value 2 and 1 contributes 2 + 1×28 = 30.
      // Products and sums use default unchecked int arithmetic.
      Result += (GetCharValue(Key[i]) * Power(CharSet.Length, i));
    }
    return Result;
  }
  /// <summary>
  /// CheckRetailLicenseKey() - Checks the validity of a retail license key.
  /// </summary>
  /// <param name="LicenseKey">String containing the license key.</param>
  /// <returns>int</returns>
  protected static int CheckRetailLicenseKey(string LicenseKey)
  {
    int RegDecimal1 = KeyToDecimal(new StringBuilder(LicenseKey.Substring(0, 7)));
    int RegDecimal2 = KeyToDecimal(new StringBuilder(LicenseKey.Substring(7, 7)));
    int RegDecimal3 = KeyToDecimal(new StringBuilder(LicenseKey.Substring(14, 7)));
    int RegDecimal4 = KeyToDecimal(new StringBuilder(LicenseKey.Substring(21, 7)));

    // C# keeps the dividend's sign in %, so keys below each offset also pass when the difference
    // is an exact multiple.
    if ((RegDecimal1 - 12364537) % 63723 == 0
      && (RegDecimal2 - 10163939) % 74831 == 0
      && (RegDecimal3 - 21345729) % 57263 == 0
      && (RegDecimal4 - 17387523) % 39356 == 0)
      return 1;
    else
      return 0;
  }
  /// <summary>
  /// Check an evaluation license key for validity.
  /// </summary>
  /// <param name="LicenseKey">License key string to check.</param>
  /// <returns></returns>
  protected static int CheckEvalLicenseKey(string LicenseKey)
  {
    DateTime Today;
    DateTime FirstDay;

    // Only the second 7-character group is checked, with the same test as retail group 2.
    int RegDecimal = KeyToDecimal(new StringBuilder(LicenseKey.Substring(7, 7)));
    string FirstDayDay = Convert.ToString(GetCharValue(LicenseKey[3]))
      + Convert.ToString(GetCharValue(LicenseKey[19]));
    string FirstDayMonth = Convert.ToString(GetCharValue(LicenseKey[5]))
      + Convert.ToString(GetCharValue(LicenseKey[15]));
    string FirstDayYear = Convert.ToString(GetCharValue(LicenseKey[1]))
      + Convert.ToString(GetCharValue(LicenseKey[17]));

    Today = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 0, 0, 0);
    // Day, month and year are each two character values written as decimal text and joined. For
    // example, values 1 and 5 give "15". Text with a minus sign, a number past 65535, or an
    // impossible date makes these calls throw, and nothing here catches it.
    FirstDay = new DateTime(2000 + Convert.ToUInt16(FirstDayYear), Convert.ToUInt16(FirstDayMonth),
      Convert.ToUInt16(FirstDayDay), 0, 0, 0);

    if ((RegDecimal - 10163939) % 74831 == 0)
    {
      TimeSpan DaysDifference = Today - FirstDay;
      // A start date 5 days ago leaves 25 days, and day 30 or later gives 0. A future start date
      // makes Days negative, so more than 30 days are returned.
      if (NumEvaluationDays > DaysDifference.Days)
        return NumEvaluationDays - DaysDifference.Days;
      else
        return 0;
    }
    else
      return 0;
  }  
  #endregion  Protected Functions



  #region Public Functions

  /// <summary>
  /// CheckLicenseKey - Check a license key either retail or evaluation for validity.
  /// </summary>
  /// <param name="LicenseKeyIn">Checks LicenseKeyIn string for validity and means
  /// to provide either a retail or evaluation key.</param>
  /// <returns>LicenseKeyStruct</returns>
  public static LicenseKeyStruct CheckLicenseKey(string LicenseKeyIn)
  {
    // A null key, or one of any other length, returns this default: not valid, 0 days.
    LicenseKeyStruct RetVal = new LicenseKeyStruct();

    if (LicenseKeyIn != null)
    {
      // 28 characters means four 7-character groups, and 21 means three.
      if (LicenseKeyIn.Length == 28)
      {
        RetVal.IsEvalLicKey = false;
        // The retail check returns only 1 or 0, so this field doubles as the validity flag.
        RetVal.EvalDaysRemaining = CheckRetailLicenseKey(LicenseKeyIn);
        if (RetVal.EvalDaysRemaining > 0)
          RetVal.Valid = true;
      }
      else if (LicenseKeyIn.Length == 21)
      {
        RetVal.IsEvalLicKey = true;
        RetVal.EvalDaysRemaining = CheckEvalLicenseKey(LicenseKeyIn);
        if (RetVal.EvalDaysRemaining > 0)
          RetVal.Valid = true;
      }
    }
    return RetVal;
  }
  #endregion Public functions

  #endregion Class functions
  }
}
