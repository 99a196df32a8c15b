/*
 * Generates unique default names for new code members and checks whether a name is free within a
 * parent. CreateName appends a rising counter to a base name and tests each candidate through
 * IsValidNameBase, which picks the IsValidName overload for the parent's runtime type. Each
 * overload scans the parent's members and compares names with ordinal, case-sensitive string
 * equality. A null parent is always treated as having no conflicts. The overloads taking
 * excludeObject let a caller validate a rename without the object clashing with its own current
 * name.
 */
using System;
using MELMEREN;
using System.Globalization;

namespace MELMEREN.SourceCode.UserData {
  public sealed class NameCreation {
    private NameCreation() {
    }

    public class NamePatterns {
      private NamePatterns() {
      }

      public static string MethodPattern = "NewMethod";
      public static string PropertyPattern = "NewProperty";
      public static string NamespacePattern = "NewNamespace";
      public static string EventPattern = "NewEvent";
      public static string FieldPattern = "newField";
    }

    /// <summary>
    /// Invariant culture keeps the digits independent of the current culture, so "NewMethod" and 12
    /// always give "NewMethod12".
    /// </summary>
    static string FormatName(string baseName, int indexer) {
      return baseName + indexer.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Counting starts at 1 and stops at the first free name. For example, with base "NewMethod" in
    /// a class that already has NewMethod1 and NewMethod2, the loop tries 1 and 2, then returns
    /// "NewMethod3". The loop only ends once a free name is found.
    /// </summary>
    public static string CreateName(IChangeNotifier parent, string baseName) {
      int indexer = 1;
      string testName;
      do {
        testName = FormatName(baseName, indexer++);
      }
      while (!IsValidNameBase(parent, testName));

      return testName;
    }

    /// <summary>
    /// Checks run in this order, so an object matching more than one type uses the first matching
    /// branch. Any other parent type throws NotImplementedException.
    /// </summary>
    private static bool IsValidNameBase(IChangeNotifier parent, string testName) {
      if (parent is Namespace) {
        return IsValidName(parent as Namespace, testName);
      } else if (parent is Class) {
        return IsValidName(parent as Class, testName);
      } else if (parent is Enumeration) {
        return IsValidName(parent as Enumeration, testName);
      } else if (parent is IFormalParameterList) {
        return IsValidName(parent as IFormalParameterList, testName);
      } else {
        throw new NotImplementedException();
      }
    }

    public static bool IsValidName(Namespace parent, string testName) {
      return IsValidName(parent, testName, null);
    }

    public static bool IsValidName(Namespace parent, string testName, ICodeObject excludeObject) {
      if (parent == null) {
        return true;
      }

      foreach (INamespaceMember member in parent.members) {
        // Members that do not implement IHasName have no name to clash with and are skipped.
        IHasName hasName = member as IHasName;
        if (hasName != null && (hasName != excludeObject) && hasName.Name.Value == testName) {
          return false;
        }
      }
      return true;
    }

    public static bool IsValidName(Class parent, string testName) {
      return IsValidName(parent, testName, null);
    }

    public static bool IsValidName(Class parent, string testName, ICodeObject excludeObject) {
      if (parent == null) {
        return true;
      }

      foreach (TypeMember typeMember in parent.members) {
        IHasName hasName = typeMember as IHasName;
        if (typeMember != excludeObject && hasName != null && hasName.Name.Value == testName) {
          return false;
        }
      }
      return true;
    }

    public static bool IsValidName(Enumeration parent, string testName) {
      return IsValidName(parent, testName, null);
    }

    public static bool IsValidName(Enumeration parent, string testName, ICodeObject excludeObject) {
      if (parent == null) {
        return true;
      }

      foreach (EnumerationMember member in parent.members) {
        if (member != excludeObject && member.Name.Value == testName) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// There is no exclude overload here, so every parameter counts, including the object being
    /// renamed.
    /// </summary>
    public static bool IsValidName(IFormalParameterList parent, string testName) {
      if (parent == null) {
        return true;
      }

      foreach (IFixedFormalParameter param in parent.FixedParameters) {
        if (param.Name.Value == testName) {
          return false;
        }
      }
      // The array (params) parameter is optional and is only compared when present.
      if (parent.ArrayParameter != null && parent.ArrayParameter.Name.Value == testName) {
        return false;
      }
      return true;
    }
  }
}
