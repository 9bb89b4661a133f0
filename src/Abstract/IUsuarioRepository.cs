/*
 * Declares Usuario storage: an existence check that takes an IEncryptMethod, list all, fetch by
 * id, id by name, save, a module string by id, update, and a separate password update.
 */
using Model.Entities;
using System.Collections.Generic;

namespace Model.Abstract
{
    public interface IUsuarioRepository
    {
        bool exist(Usuario usuario, IEncryptMethod method);
        IEnumerable<Usuario> getAll();
        Usuario getUser(int id);
        int getId(string name);
        bool save(Usuario user);
        string getModulos(int id);
        bool update(Usuario usuario);
        bool updatePassword(Usuario usuario);
    }
}
