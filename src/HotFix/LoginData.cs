namespace HotFix
{
    /// <summary>
    /// 登录请求
    /// </summary>
    public class LoginData
    {
        public string userName;
        public string password;
    }

    /// <summary>
    /// 登录结果：登录成功时 result.userInfo 为用户信息
    /// </summary>
    public class ResultData
    {
        public Result result;

        public class Result
        {
            public UserInfo userInfo;
        }
    }
}
