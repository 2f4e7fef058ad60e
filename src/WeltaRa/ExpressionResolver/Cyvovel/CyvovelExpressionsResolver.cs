using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NCalc;
using NLog;
using WeltaRa.Interfaces;
using WeltaRa.PlayerData;

namespace WeltaRa.ExpressionResolver.Cyvovel
{
    /// <summary>
    /// Evaluates the expression of a variable once its parameters were replaced by their values
    /// (text values quoted, numbers and dates bare). The dates among the values are listed in
    /// DateParameters, so that "31.12.2020 + 1" is not read as arithmetic: each is passed to the
    /// expression as a date. Besides NCalc's functions, the date functions Today(),
    /// AddDays(date, n), AddMonths(date, n) and AddYears(date, n) are known.
    /// An expression the user wrote wrong fails with an EvaluationException whose InnerException
    /// is an ArgumentException with the message for the user.
    /// </summary>
    public class CyvovelExpressionsResolver : ICyvovelExpressionsResolver
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string DATE_PARAMETER_PREFIX = "cyvovelDate";

        public List<String> DateParameters { get; set; } = new List<String>();

        public Object Resolve(String value)
        {
            Logger.Info("Resolving expression: " + value);
            Dictionary<string, DateTime> dates = new Dictionary<string, DateTime>();
            Expression expression = new Expression(ReplaceDateParameters(value, dates), NCalc.EvaluateOptions.IgnoreCase);
            foreach (KeyValuePair<string, DateTime> date in dates)
            {
                expression.Parameters[date.Key] = date.Value;
            }
            expression.EvaluateFunction += EvaluateDateFunction;

            try
            {
                if (expression.HasErrors())
                {
                    throw new ArgumentException(expression.Error);
                }
                Object result = expression.Evaluate();
                // NCalc gives null for operations it has no rule for, e.g. a date plus a number.
                if (result == null)
                {
                    throw new ArgumentException("The expression has no value: " + value);
                }
                Logger.Info("Expression resolved to: " + result);
                return result;
            }
            catch (Exception e) when (e is NCalc.EvaluationException || e is ArgumentException || e is FormatException
                                      || e is InvalidCastException || e is OverflowException)
            {
                Logger.Warn("Cannot evaluate expression '" + value + "': " + e.Message);
                throw new EvaluationException("Cannot evaluate expression: " + value, e as ArgumentException ?? new ArgumentException(e.Message, e));
            }
        }

        /// <summary>
        /// Replaces each date value found in the text by a parameter holding the date, longest
        /// first so that one date text inside another is not split. Values that do not read as a
        /// date stay as they are.
        /// </summary>
        private string ReplaceDateParameters(string value, Dictionary<string, DateTime> dates)
        {
            if (DateParameters == null)
            {
                return value;
            }
            foreach (string dateStr in DateParameters.Distinct().OrderByDescending(dateStr => dateStr.Length))
            {
                DateTime date;
                if (!String.IsNullOrEmpty(dateStr) && value.Contains(dateStr) && TryParseDate(dateStr, out date))
                {
                    string name = DATE_PARAMETER_PREFIX + dates.Count;
                    dates.Add(name, date);
                    value = value.Replace(dateStr, "[" + name + "]");
                }
            }
            return value;
        }

        /// <summary>
        /// Reads a date written in the current culture or, failing that, in the SAP user's date
        /// format.
        /// </summary>
        private static bool TryParseDate(string dateStr, out DateTime date)
        {
            if (DateTime.TryParse(dateStr, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                return true;
            }
            UserFormatsData userFormats = ExpressionResolverContext.GetInstance().CurrentUserFormats;
            return userFormats != null && userFormats.DateFormat != null && userFormats.DateFormat.TryConvertStringToDate(dateStr, out date);
        }

        private static void EvaluateDateFunction(string name, FunctionArgs args)
        {
            switch (name.ToLowerInvariant())
            {
                case "today":
                    args.Result = DateTime.Today;
                    break;
                case "adddays":
                    args.Result = GetDateArgument(name, args).AddDays(GetNumberArgument(name, args));
                    break;
                case "addmonths":
                    args.Result = GetDateArgument(name, args).AddMonths((int)GetNumberArgument(name, args));
                    break;
                case "addyears":
                    args.Result = GetDateArgument(name, args).AddYears((int)GetNumberArgument(name, args));
                    break;
            }
        }

        private static DateTime GetDateArgument(string function, FunctionArgs args)
        {
            CheckArgumentsCount(function, args, 2);
            Object value = args.Parameters[0].Evaluate();
            DateTime date;
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            if (value is string && TryParseDate((string)value, out date))
            {
                return date;
            }
            throw new ArgumentException(function + ": '" + value + "' is not a date");
        }

        private static double GetNumberArgument(string function, FunctionArgs args)
        {
            Object value = args.Parameters[1].Evaluate();
            double number;
            if (value != null && !(value is DateTime) && !(value is bool)
                && Double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            throw new ArgumentException(function + ": '" + value + "' is not a number");
        }

        private static void CheckArgumentsCount(string function, FunctionArgs args, int count)
        {
            if (args.Parameters.Length != count)
            {
                throw new ArgumentException(function + " takes " + count + " arguments");
            }
        }
    }
}
