// Stands in for the maker's common library (outside code): dates, errors, time and the files that
// switch on special behaviour.
using System;
using System.IO;

namespace Enterprise.Common
{
    public static class DateTimeExtensions
    {
        public static DateTime GetUtcMinDateTime()
        {
            return DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
        }
    }

    public class InvalidEnumValueException : Exception
    {
        public InvalidEnumValueException(Enum value)
            : base(string.Format("The value {0} is not valid for {1}.", value, value.GetType().Name))
        {
        }
    }

    public interface ICurrentTimeProvider
    {
        DateTime GetCurrentLocalTime();
    }

    public sealed class CurrentTimeProvider : ICurrentTimeProvider
    {
        public DateTime GetCurrentLocalTime()
        {
            return DateTime.Now;
        }
    }
}

namespace Enterprise.Common.Ksn
{
    public static class SpecialBehaviourFileExistsChecker
    {
        /// <summary>
        /// The product binary directory is the directory of the running program.
        /// </summary>
        public static bool DoesFileExistInProductBinaryDirectory(string fileName)
        {
            return File.Exists(Path.Combine(AppContext.BaseDirectory, fileName));
        }
    }

    public static class TestProductFailuresCreator
    {
        /// <summary>
        /// Test mode is on while this file stands in the product binary directory.
        /// </summary>
        public const string TestModeMarkerFileName = "test_product_failures.enabler";

        public static void CreateFailureOnRequestIfTestModeIsOn()
        {
            if (SpecialBehaviourFileExistsChecker.DoesFileExistInProductBinaryDirectory(TestModeMarkerFileName))
                throw new InvalidOperationException("A product failure was requested by test mode.");
        }
    }

    public sealed class KsnPathProvider
    {
    }

    public sealed class KsnProductInfo
    {
    }

    /// <summary>
    /// Expands the placeholders %ProductVersion%, %InstallationId% and %PersistentQueueFilePath%
    /// into the values it was built with; the first one found is replaced.
    /// </summary>
    public class KsnEnvironment
    {
        private readonly (string Placeholder, string Value)[] _placeholders;

        public KsnEnvironment(KsnPathProvider ksnPathProvider, KsnProductInfo ksnProductInfo, string productVersion, Guid installationIdentifier, string persistentQueueFilePath)
        {
            _placeholders = new[]
            {
                ("%ProductVersion%", productVersion),
                ("%InstallationId%", installationIdentifier.ToString()),
                ("%PersistentQueueFilePath%", persistentQueueFilePath)
            };
        }

        public virtual bool ExpandEnvironmentVariable(string variableName, out string result)
        {
            foreach (var (placeholder, value) in _placeholders)
            {
                if (variableName.Contains(placeholder))
                {
                    result = variableName.Replace(placeholder, value);
                    return true;
                }
            }
            result = string.Empty;
            return false;
        }
    }
}

namespace Enterprise.Common.Licensing
{
    public interface ILicensingKeyDataProvider
    {
        string GetLicensingKeySerialNumber();
    }

    /// <summary>
    /// Answers the serial number of the active key it is given, or an empty string when none is.
    /// </summary>
    public sealed class LicensingKeyDataProvider : ILicensingKeyDataProvider
    {
        private readonly string _activeKeySerialNumber;

        public LicensingKeyDataProvider(string activeKeySerialNumber = null)
        {
            _activeKeySerialNumber = activeKeySerialNumber;
        }

        public string GetLicensingKeySerialNumber()
        {
            return _activeKeySerialNumber ?? string.Empty;
        }
    }
}

namespace Enterprise.Common.Utilities
{
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class EnumMappingTypeAttribute : Attribute
    {
        public EnumMappingTypeAttribute(Type mappingType)
        {
            MappingType = mappingType;
        }

        public Type MappingType { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumMappingAttribute : Attribute
    {
        public EnumMappingAttribute(params object[] mappedValues)
        {
            MappedValues = mappedValues;
        }

        public object[] MappedValues { get; }
    }
}

namespace Enterprise.Common.Logging
{
    public interface ISupportInformationLogger
    {
        void Log(string message);
    }

    /// <summary>
    /// Writes each line, after its local time, to the writer it is given.
    /// </summary>
    public sealed class SupportInformationLogger : ISupportInformationLogger
    {
        private readonly TextWriter _writer;

        public SupportInformationLogger(TextWriter writer)
        {
            _writer = writer;
        }

        public void Log(string message)
        {
            lock (_writer)
            {
                _writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}", DateTime.Now, message);
                _writer.Flush();
            }
        }
    }
}
