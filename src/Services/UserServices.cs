/*
 * Saves a Usuario through a repository that shares one transactional connection, then commits or
 * rolls back that connection and reopens it after every save.
 */
using Model.Abstract;
using Model.Entities;
using Model.Shared;
using System;
using Model.Concrete;

namespace Model.Services
{
    public class UserServices
    {
        IUsuarioRepository usuarioRepository;
        ISqlConnectionDB sharedConnection;

        public string LOG_ERRORES { set; get; }

        private UserServices(IUsuarioRepository usuarioRepository, ISqlConnectionDB sharedConnection)
        {
            this.usuarioRepository = usuarioRepository;
            this.sharedConnection = sharedConnection;
        }

        public bool save(Usuario user)
        {
            LOG_ERRORES = "";
            bool result = true;
            try
            {
                result = usuarioRepository.save(user);
            }
            catch (Exception ex)
            {
                result = false;
                // Keeps the full exception text, stack trace included, for the caller to read
                // after save returns false.
                LOG_ERRORES = ex.ToString();
            }
            finally
            {
                // A plain false from the repository also rolls back, not only an exception.
                if (result)
                {
                    sharedConnection.commit();
                }
                else
                {
                    sharedConnection.rollback();
                }
                // Close and reopen run after commit and rollback alike, which leaves the
                // connection ready for the next save.
                sharedConnection.close();
                sharedConnection.open();
            }
            return result;
        }

        public static UserServices getInstance()
        {
            TransactionSqlConnectionDB sharedConnection = new TransactionSqlConnectionDB();
            UserServices userServices = new UserServices(new SqlUsuarioRepository(sharedConnection), sharedConnection);
            return userServices;
        }


    }
}
