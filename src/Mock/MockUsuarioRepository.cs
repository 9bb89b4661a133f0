/*
 * In-memory IUsuarioRepository whose per-instance list starts with three users, A, B and C, each
 * password stored as the SqlEncryptMethod encryption of the lower-case letter. save appends to the
 * list; update and updatePassword report success without changing it.
 */
using Model.Abstract;
using Model.Concrete;
using Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Mock
{
    public class MockUsuarioRepository : IUsuarioRepository
    {
        private List<Usuario> usuarios;
        public MockUsuarioRepository()
        {
            this.usuarios = new List<Usuario>();
            var method = new SqlEncryptMethod();
            usuarios.Add(new Usuario() { Name = "A", Password = method.encrypt("a") });
            usuarios.Add(new Usuario() { Name = "B", Password = method.encrypt("b") });
            usuarios.Add(new Usuario() { Name = "C", Password = method.encrypt("c") });
        }

        public Usuario getUser(int id)
        {
            // Returns the first stored user for any id, or null if the list is empty.
            return usuarios.FirstOrDefault();
        }

        public bool save(Usuario user)
        {
            this.usuarios.Add(user);
            return true;
        }

        public string getModulos(int id)
        {
            // The same module list text for any id.
            return "1,2,3,4,5,6,7";
        }

        public IEnumerable<Usuario> getAll()
        {
            return usuarios;
        }

        public bool exist(Usuario usuario, IEncryptMethod method)
        {
            var encontrados = false;
            var lista = usuarios.Where(u => u.Name.Equals(usuario.Name) && u.Password.Equals(method.encrypt(usuario.Password)));
            return encontrados;
        }

        public int getId(string name)
        {
            int id = 0;
            // Matches Name exactly and case-sensitively; with no match, the null-conditional chain
            // yields 0.
            var user = usuarios.Where(u => u.Name.Equals(name)).FirstOrDefault();
            id = user?.Id??0;
            return id;
        }


        public bool update(Usuario usuario)
        {
            return true;
        }


        public bool updatePassword(Usuario usuario)
        {
            return true;
        }
    }
}
