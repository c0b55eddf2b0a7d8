// Stand-in for UnityEngine (Unity 4 engine API): AndroidJavaClass/AndroidJavaObject, playing the phone's Java activity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // 测试可设为 true, 让计费回答"已支付"; 默认回答未支付
        public static bool AnswerPaid;

        readonly string m_className;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("activity");
            Debug.Log("[" + m_className + "] GetStatic " + fieldName);
            return default(T);
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }

        void Invoke(string methodName, object[] args)
        {
            var parts = new List<string>();
            foreach (object a in args) parts.Add(a == null ? "null" : a.ToString());
            Debug.Log("[" + m_className + "] " + methodName + "(" + string.Join(", ", parts) + ")");

            // 退出游戏: 手机上结束应用
            if (methodName == "ExitGame")
                Application.Quit();

            // onPurchase(app_product_id, price, name, desc, id): 下一帧回调 PluginResponse
            if (methodName == "onPurchase" && args.Length >= 5)
            {
                if (AnswerPaid) Engine.QueueJavaMessage("PluginResponse", "PurchaseSuc", args[4] + "#" + args[0]);
                else Engine.QueueJavaMessage("PluginResponse", "PurchaseFail", "payment not completed");
            }
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
