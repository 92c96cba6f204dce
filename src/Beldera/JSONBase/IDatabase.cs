/*
 * Contract for JSON-backed data stores: save and load, switch between list and dictionary forms,
 * and report counts and ids.
 */
namespace Beldera.JSONBase {  
    public interface IDatabase{
        void save();
        void load(string stringData=null,bool loging=true);
        void add();
        void toList();
        bool isList ();
        void toDictionary();
        int getCount();
        string getUid();
        int getMaxId();
    }
}
