/*
 * Base for position filter entries. It holds the owning filter's ID and an include flag, shares
 * column names and SQL texts with subclasses, and makes each subclass supply its own persistence.
 */
using System.Data.Common;

using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
   public abstract class PFilterEntryBase : EntityBase
   {
      protected static class Metadata
      {
         public static class Columns
         {
            /// <summary>
            /// Assigned in the static constructor, so these names are set before any subclass first
            /// reads them.
            /// </summary>
            public static readonly string Include;
            public static readonly string PositionFilterID;

            static Columns()
            {
               Include = "Include";
               PositionFilterID = "PositionFilterID";
            }
         }

         public static class CommandTexts
         {
            public static readonly string Load;

            public static readonly string Delete;
            public static readonly string Update;
            public static readonly string Insert;
            public static readonly string GetAll;
            public static readonly string GetByAccountID;
            public static readonly string LoadByKey;

            static CommandTexts()
            {
               // The {0} in these texts is not a SQL parameter, so it must be replaced with text
               // before the command runs.
               Load = "SELECT * FROM PFilterentry{0} WHERE ID=@ID";
               Delete = "DELETE FROM PFilterentry{0} WHERE ID=@ID";
               Update = "UPDATE SecureContainer SET Name=@Name, AccountID=@AccountID, Content=@Content WHERE ID=@ID";

               Insert =
                  "INSERT INTO SecureContainer (Name, AccountID, Content) VALUES (@Name, @AccountID, @Content)";
               GetAll = "SELECT * FROM SecureContainer";
               GetByAccountID = "SELECT * FROM SecureContainer WHERE AccountID=@AccountID";
               LoadByKey = "SELECT * FROM SecureContainer WHERE Name=@Name AND AccountID=@AccountID";
            }
         }
      }

      /// <summary>
      /// Protected so subclasses can fill them when loading; the public properties below expose
      /// them read-only.
      /// </summary>
      protected long _PositionFilterID;
      protected bool _Include;

      /// <summary>
      /// The abstract override makes every concrete subclass supply its own Delete and Update
      /// instead of inheriting EntityBase's.
      /// </summary>
      public abstract override void Delete();
      public abstract override void Update();

      public long PositionFilterID { get { return _PositionFilterID; } }
      public bool Include { get { return _Include; } }

   }

}
